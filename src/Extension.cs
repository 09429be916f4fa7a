/*
 * Extension helpers. One lets a Button's click event take a plain Action. The other fetches a
 * referenced object by key through the GameObject's ReferenceCollector and wraps any failure with
 * the object's name and key.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.UI.Button;

namespace ETModel
{
    public static class ActionHelper
    {
        public static void Add(this ButtonClickedEvent buttonClickedEvent, Action action)
        {
            // The listener is a new wrapping lambda, so passing the same Action to RemoveListener
            // will not remove it.
            buttonClickedEvent.AddListener(() => action.Invoke());
        }
    }

    public static class GameObjectHelper
    {
        public static T Get<T>(this GameObject gameObject, string key) where T : class
        {
            try
            {
                return gameObject.GetComponent<ReferenceCollector>().Get<T>(key);
            }
            catch (Exception e)
            {
                throw new Exception($"获取{gameObject.name}的ReferenceCollector key失败, key: {key}", e);
            }
        }
    }
}

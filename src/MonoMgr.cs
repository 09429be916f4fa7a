/*
 * Base for scene-attached singleton managers: each instance registers itself with Game as its
 * concrete type T during Awake.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace ETModel
{
    [ScrptsOrder(EScriptsOrder.MonoMgr)]
    public class MonoMgr<T> : NeeMono, ISingleton where T : NeeMono, ISingleton
    {
        private static T _instance;

        protected override void OnDestroy()
        {
        }

        protected virtual void Awake()
        {
            Game.AddMgr((object)this as T);
        }

    }
}

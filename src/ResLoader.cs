/*
 * Serves the same loader contract from Resources folders: each method awaits Resources.LoadAsync,
 * then either returns the asset or clones it with Object.Instantiate.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UniRx.Async;

namespace ETModel
{
    public class ResLoader : ILoader
    {
        public async UniTask<GameObject> InstantiateAsync(string key, Transform parent = null, bool isWorldPos = false, bool trackHandle = true)
        {
            // The awaited request yields a plain Object; if no GameObject exists at the key it is
            // null and the Instantiate call below fails.
            GameObject loadObj = (GameObject)await Resources.LoadAsync<GameObject>(key);
            return UnityEngine.Object.Instantiate(loadObj,parent,isWorldPos);
        }

        public async UniTask<GameObject> InstantiateAsync(string key, Vector3 position, Quaternion rotation, Transform parent = null, bool trackHandle = true)
        {
            GameObject loadObj = (GameObject)await Resources.LoadAsync<GameObject>(key);
            return UnityEngine.Object.Instantiate(loadObj, position,rotation, parent);
        }

        public async UniTask<T> LoadAsync<T>(string key) where T : UnityEngine.Object
        {
            return (T)(await Resources.LoadAsync<T>(key));
        }
    }
}

/*
 * Loads and instantiates assets through Addressables, converting each returned operation handle to
 * a UniTask with ToTask so callers await the result without holding the handle.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UniRx.Async;

namespace ETModel
{
    public class AALoader : ILoader
    {
        /// <summary>
        /// Because the handle is dropped, an instance can later be freed only through
        /// ReleaseInstance on the GameObject, which needs trackHandle left true.
        /// </summary>
        public UniTask<GameObject> InstantiateAsync(string key, Transform parent = null, bool isWorldPos = false, bool trackHandle = true)
        {
            return Addressables.InstantiateAsync(key, parent, isWorldPos, trackHandle).ToTask();
        }

        public UniTask<GameObject> InstantiateAsync(string key, Vector3 position, Quaternion rotation, Transform parent = null, bool trackHandle = true)
        {
            return Addressables.InstantiateAsync(key, position, rotation, parent, trackHandle).ToTask();
        }

        public UniTask<T> LoadAsync<T>(string key) where T : UnityEngine.Object
        {
            return Addressables.LoadAssetAsync<T>(key).ToTask();
        }
    }
}

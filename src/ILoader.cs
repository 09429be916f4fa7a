/*
 * Abstracts async asset loading by string key: two instantiate overloads return a GameObject, and
 * a generic load returns any UnityEngine Object.
 */
using UnityEngine;
using UniRx.Async;

namespace ETModel
{
    public interface ILoader
    {
        UniTask<GameObject> InstantiateAsync(string key, Transform parent = null, bool isWorldPos = false, bool trackHandle = true);

        UniTask<GameObject> InstantiateAsync(string key, Vector3 position, Quaternion rotation, Transform parent = null, bool trackHandle = true);

        UniTask<T> LoadAsync<T>(string key) where T : Object;
    }
}

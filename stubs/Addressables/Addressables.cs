// Stand-in for Unity's Addressables static API (UnityEngine.AddressableAssets), served from a registry that the engine's part fills (package replaced; see README).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public enum MergeMode { None = 0, UseFirst = 0, Union, Intersection }

        static readonly List<ResourceLocation> registry = new List<ResourceLocation>();
        static readonly HashSet<GameObject> instances = new HashSet<GameObject>();
        static readonly Locator locator = new Locator();
        static readonly ResourceManager resourceManager = new ResourceManager();

        static Addressables()
        {
            EngineLoop.ResetHooks += () => { registry.Clear(); instances.Clear(); };
        }

        // Stand-in API (the engine's asset database): makes asset loadable by its address, its internal id
        // (an asset path such as "Assets/Levels/t8/f61.prefab") and each label. Registering the same address
        // and internal id again replaces the asset.
        public static void Register(string address, string internalId, Object asset, params string[] labels)
        {
            registry.RemoveAll(l => l.PrimaryKey == address && l.InternalId == internalId);
            registry.Add(new ResourceLocation(address, internalId ?? address, asset, labels));
        }

        public static string RuntimePath => System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets", StreamingAssetsSubFolder);
        public static string StreamingAssetsSubFolder => "aa";
        public static ResourceManager ResourceManager => resourceManager;
        public static IList<IResourceLocator> ResourceLocators => new List<IResourceLocator> { locator };
        /// <summary>
        /// Returns the id unchanged in this stub, whereas Addressables evaluates runtime property
        /// tokens written in braces.
        /// </summary>
        public static string ResolveInternalId(string id) => id;

        public static AsyncOperationHandle<IResourceLocator> InitializeAsync() => new AsyncOperationHandle<IResourceLocator>(() => locator);

        /// <summary>
        /// Always fails in this stub and reads no file, whereas Addressables loads the catalog at
        /// catalogPath and returns its locator.
        /// </summary>
        public static AsyncOperationHandle<IResourceLocator> LoadContentCatalogAsync(string catalogPath, string providerSuffix = null) =>
            new AsyncOperationHandle<IResourceLocator>(() => throw new Exception("No content catalog at " + catalogPath + " (the stand-in serves only registered assets)."));

        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(object key, Type type = null) =>
            new AsyncOperationHandle<IList<IResourceLocation>>(() => Filter(Find(key), type));

        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(IList<object> keys, MergeMode mode, Type type = null) =>
            new AsyncOperationHandle<IList<IResourceLocation>>(() => Filter(Merge(keys, mode), type));

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key) =>
            new AsyncOperationHandle<TObject>(() => Load<TObject>(key));

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(IResourceLocation location) =>
            new AsyncOperationHandle<TObject>(() => Load<TObject>(location));

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback) =>
            new AsyncOperationHandle<IList<TObject>>(() => LoadAll(Require(Find(key), key), callback));

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(IList<object> keys, Action<TObject> callback, MergeMode mode) =>
            new AsyncOperationHandle<IList<TObject>>(() => LoadAll(Require(Merge(keys, mode), keys), callback));

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(IList<IResourceLocation> locations, Action<TObject> callback) =>
            new AsyncOperationHandle<IList<TObject>>(() => LoadAll(locations.SelectMany(Find).Distinct().ToList(), callback));

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true) =>
            InstantiateAsync(key, new InstantiationParameters(parent, instantiateInWorldSpace), trackHandle);

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Vector3 position, Quaternion rotation, Transform parent = null, bool trackHandle = true) =>
            InstantiateAsync(key, new InstantiationParameters(position, rotation, parent), trackHandle);

        public static AsyncOperationHandle<GameObject> InstantiateAsync(IResourceLocation location, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true) =>
            InstantiateAsync((object)location, new InstantiationParameters(parent, instantiateInWorldSpace), trackHandle);

        public static AsyncOperationHandle<GameObject> InstantiateAsync(IResourceLocation location, Vector3 position, Quaternion rotation, Transform parent = null, bool trackHandle = true) =>
            InstantiateAsync((object)location, new InstantiationParameters(position, rotation, parent), trackHandle);

        public static AsyncOperationHandle<GameObject> InstantiateAsync(IResourceLocation location, InstantiationParameters instantiateParameters, bool trackHandle = true) =>
            InstantiateAsync((object)location, instantiateParameters, trackHandle);

        // Clones the registered prefab with Object.Instantiate when the operation completes (next frame).
        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, InstantiationParameters instantiateParameters, bool trackHandle = true) =>
            new AsyncOperationHandle<GameObject>(() =>
            {
                var go = instantiateParameters.Instantiate(Load<GameObject>(key));
                instances.Add(go);
                return go;
            });

        /// <summary>
        /// Loads no scene in this stub. It only fails on an unregistered key and returns an empty
        /// SceneInstance, ignoring loadMode, activateOnLoad and priority, whereas Addressables
        /// loads the scene.
        /// </summary>
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100) =>
            new AsyncOperationHandle<SceneInstance>(() => { Require(Find(key), key); return new SceneInstance(); });

        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(IResourceLocation location, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100) =>
            LoadSceneAsync((object)location, loadMode, activateOnLoad, priority);

        /// <summary>
        /// Unloads nothing in this stub and hands the same instance back, whereas Addressables
        /// unloads the scene.
        /// </summary>
        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(SceneInstance scene, bool autoReleaseHandle = true) =>
            new AsyncOperationHandle<SceneInstance>(() => scene);

        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(AsyncOperationHandle handle, bool autoReleaseHandle = true)
        {
            if (autoReleaseHandle) handle.Release();
            return new AsyncOperationHandle<SceneInstance>(() => new SceneInstance());
        }

        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(AsyncOperationHandle<SceneInstance> handle, bool autoReleaseHandle = true) =>
            UnloadSceneAsync((AsyncOperationHandle)handle, autoReleaseHandle);

        // Everything registered is local: nothing to download.
        public static AsyncOperationHandle DownloadDependenciesAsync(object key, bool autoReleaseHandle = false) =>
            new AsyncOperationHandle<bool>(() => { Require(Find(key), key); return true; });

        /// <summary>
        /// Always 0 in this stub for any key, whereas Addressables reports the bytes of
        /// dependencies not yet cached.
        /// </summary>
        public static AsyncOperationHandle<long> GetDownloadSizeAsync(object key) => new AsyncOperationHandle<long>(() => 0L);

        /// <summary>
        /// Does nothing in this stub, whereas Addressables lowers the reference count of a loaded
        /// asset and unloads it at zero.
        /// </summary>
        public static void Release<TObject>(TObject obj) { }
        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) => handle.Release();
        public static void Release(AsyncOperationHandle handle) => handle.Release();

        // Destroys an instance made by InstantiateAsync; false for an object that Addressables did not make.
        public static bool ReleaseInstance(GameObject instance)
        {
            if (instance == null || !instances.Remove(instance)) return false;
            Object.Destroy(instance);
            return true;
        }

        public static bool ReleaseInstance(AsyncOperationHandle handle)
        {
            handle.Release();
            return ReleaseInstance(handle.Result as GameObject);
        }

        public static bool ReleaseInstance(AsyncOperationHandle<GameObject> handle)
        {
            handle.Release();
            return ReleaseInstance(handle.Result);
        }

        static List<ResourceLocation> Find(object key)
        {
            if (key is IResourceLocation loc)
                return registry.Where(l => l == loc || l.InternalId == loc.InternalId).ToList();
            var s = key?.ToString();
            return registry.Where(l => l.Matches(s)).ToList();
        }

        static List<ResourceLocation> Merge(IList<object> keys, MergeMode mode)
        {
            List<ResourceLocation> result = null;
            foreach (var key in keys)
            {
                var found = Find(key);
                if (result == null) result = found;
                else if (mode == MergeMode.Union) result = result.Union(found).ToList();
                else if (mode == MergeMode.Intersection) result = result.Intersect(found).ToList();
                if (mode == MergeMode.UseFirst && result.Count > 0) break;
            }
            return result ?? new List<ResourceLocation>();
        }

        static IList<IResourceLocation> Filter(List<ResourceLocation> found, Type type) =>
            found.Where(l => type == null || type.IsAssignableFrom(l.ResourceType)).Cast<IResourceLocation>().ToList();

        static List<ResourceLocation> Require(List<ResourceLocation> found, object key) =>
            found.Count > 0 ? found : throw new Exception("InvalidKeyException: no location found for key " + Describe(key));

        static string Describe(object key) => key is IEnumerable<object> keys ? string.Join(",", keys) : key?.ToString() ?? "null";

        static TObject Load<TObject>(object key)
        {
            foreach (var l in Require(Find(key), key))
                if (l.Asset is TObject asset) return asset;
            throw new Exception("InvalidKeyException: no asset of type " + typeof(TObject).Name + " for key " + Describe(key));
        }

        static IList<TObject> LoadAll<TObject>(List<ResourceLocation> found, Action<TObject> callback)
        {
            var list = new List<TObject>();
            foreach (var l in found)
                if (l.Asset is TObject asset) { list.Add(asset); callback?.Invoke(asset); }
            return list;
        }

        sealed class Locator : IResourceLocator
        {
            public string LocatorId => "Registry";
            public IEnumerable<object> Keys => registry.SelectMany(l => new[] { l.PrimaryKey, l.InternalId }.Concat(l.Labels)).Distinct();
            public bool Locate(object key, Type type, out IList<IResourceLocation> locations)
            {
                locations = Filter(Find(key), type);
                return locations.Count > 0;
            }
        }
    }
}

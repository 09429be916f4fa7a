/*
 * Central Unity component for asset loading, in two layers. The UniTask methods taking an ILoader
 * fall back to the Addressables-backed default when the loader is null and delegate to it. The
 * rest wrap Addressables directly and return raw AsyncOperationHandles, which callers pass back to
 * Release, ReleaseInstance or UnloadScene when done. InitiallizeAA awaits Addressables start-up,
 * then notifies onInited subscribers and advances the game process.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.SceneManagement;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.ResourceManagement;
using UniRx.Async;
using ETModel;
using ETModel.Encore;

namespace ETModel
{
    public class LoaderMgr : MonoMgr<LoaderMgr>
    {
        /// <summary>
        /// Picked by the ?? fallback in LoadAsync, Instantiate and InstantiateDontDestroy; passing
        /// a ResLoader instead loads from Resources folders.
        /// </summary>
        public ILoader defaultLoader;
        /// <summary>
        /// A second, separate AALoader instance that callers can pass explicitly.
        /// </summary>
        public AALoader aa;


        /// <summary>
        /// Creates both loaders; a null loader argument before this runs would leave the fallback
        /// with a null defaultLoader.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            defaultLoader = new AALoader();
            aa = new AALoader();
        }

        //给代码使用的API
        public async UniTask<T> LoadAsync<T>(string key, ILoader loader) where T : UnityEngine.Object
        {
            // For example, LoadAsync<Texture2D>(key, null) resolves to the AALoader default and
            // loads through Addressables.
            loader = loader ?? defaultLoader;
            return await loader.LoadAsync<T>(key);
        }

        /// <summary>
        /// Not async, so the loader's UniTask is returned as is instead of being wrapped in another
        /// state machine as LoadAsync does.
        /// </summary>
        public UniTask<GameObject> Instantiate(string key, ILoader loader, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true)
        {
            loader = loader ?? defaultLoader;
            return loader.InstantiateAsync(key, parent, instantiateInWorldSpace, trackHandle);
        }

        public UniTask<GameObject> Instantiate(string key, ILoader loader, Vector3 position, Quaternion rotation, Transform parent = null, bool trackHandle = true)
        {
            loader = loader ?? defaultLoader;
            return loader.InstantiateAsync(key, position, rotation, parent, trackHandle);
        }

        /// <summary>
        /// With no parent given, the instance becomes a child of this manager's own GameObject, so
        /// its lifetime follows that object.
        /// </summary>
        public UniTask<GameObject> InstantiateDontDestroy(string key, ILoader loader, Transform parent = null, bool isWorldPos = false, bool trackHandle = true)
        {
            if (parent == null)
            {
                parent = gameObject.transform;
            }
            loader = loader ?? defaultLoader;
            return loader.InstantiateAsync(key, parent, isWorldPos, trackHandle);
        }
        /// <summary>
        /// Same parenting rule as above; position and rotation are applied in world space under
        /// that parent.
        /// </summary>
        public UniTask<GameObject> InstantiateDontDestroy(string key, ILoader loader, Vector3 position, Quaternion rotation, Transform parent = null, bool trackHandle = true)
        {
            if (parent == null)
            {
                parent = gameObject.transform;
            }
            loader = loader ?? defaultLoader;
            return loader.InstantiateAsync(key, position, rotation, parent, trackHandle);
        }

        public event System.Action onInited;//当初始化完成后发送的委托，注册在这里的方法不会因为LoderMgr重新初始化而清空

        public string RuntimePath
        {
            get
            {
                return Addressables.RuntimePath;
            }
        }

        public string StreamingAssetsSubFolder
        {
            get
            {
                return Addressables.StreamingAssetsSubFolder;
            }
        }

        public ResourceManager ResourceManager
        {
            get
            {
                return Addressables.ResourceManager;
            }
        }

        public IList<IResourceLocator> ResourceLocators
        {
            get
            {
                return Addressables.ResourceLocators;
            }
        }

        /// <summary>
        /// Passes autoReleaseHandle false, so the handle stays valid after the download for status
        /// checks and the caller must release it with Release.
        /// </summary>
        public AsyncOperationHandle DownloadDependencies(object key)
        {
            return Addressables.DownloadDependenciesAsync(key, false);
        }

        /// <summary>
        /// A result of 0 means the dependencies of key are already cached and DownloadDependencies
        /// has nothing to fetch.
        /// </summary>
        public AsyncOperationHandle<long> GetDownloadSize(object key)
        {
            return Addressables.GetDownloadSizeAsync(key);
        }

        /// <summary>
        /// Returns the handle without waiting; InitiallizeAA awaits it before announcing readiness.
        /// </summary>
        public AsyncOperationHandle<IResourceLocator> Initialize()
        {
            return Addressables.InitializeAsync();
        }

        /// <summary>
        /// Declared async void, so the caller cannot await it or catch its exceptions; completion
        /// is seen only through onInited and the process trigger.
        /// </summary>
        public async void InitiallizeAA()
        {
            await Initialize().ToTask();
            onInited?.Invoke();
            // If no GameProcessMgrComp is registered, the method ends after onInited without
            // advancing the game process.
            if (Game.GetMgr<GameProcessMgrComp>(out var gameProcess))
            {
                // Fires PreloadNext only after every onInited subscriber has returned, since the
                // event invokes them synchronously.
                await gameProcess.TryFire(GameProcessMgrComp.Trigger.PreloadNext);
            }
        }

        /// <summary>
        /// From here on the overloads return raw Addressables handles; with trackHandle true an
        /// instance can later be freed by ReleaseInstance(GameObject), otherwise the handle must be
        /// kept.
        /// </summary>
        public AsyncOperationHandle<GameObject> Instantiate(IResourceLocation location, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true)
        {
            return Addressables.InstantiateAsync(location, parent, instantiateInWorldSpace, trackHandle);
        }

        public AsyncOperationHandle<GameObject> Instantiate(IResourceLocation location, Vector3 position, Quaternion rotation, Transform parent = null, bool trackHandle = true)
        {
            return Addressables.InstantiateAsync(location, position, rotation, parent, trackHandle);
        }
        public AsyncOperationHandle<GameObject> Instantiate(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true)
        {
            return Addressables.InstantiateAsync(key, parent, instantiateInWorldSpace, trackHandle);
        }

        public AsyncOperationHandle<GameObject> Instantiate(object key, InstantiationParameters instantiateParameters, bool trackHandle = true)
        {
            return Addressables.InstantiateAsync(key, instantiateParameters, trackHandle);
        }

        public AsyncOperationHandle<GameObject> Instantiate(IResourceLocation location, InstantiationParameters instantiateParameters, bool trackHandle = true)
        {
            return Addressables.InstantiateAsync(location, instantiateParameters, trackHandle);
        }


        public AsyncOperationHandle<GameObject> Instantiate(object key, Vector3 position, Quaternion rotation, Transform parent = null, bool trackHandle = true)
        {
            return Addressables.InstantiateAsync(key, position, rotation, parent, trackHandle);
        }

        public AsyncOperationHandle<TObject> LoadAsset<TObject>(object key)
        {
            return Addressables.LoadAssetAsync<TObject>(key);
        }

        public AsyncOperationHandle<TObject> LoadAsset<TObject>(IResourceLocation location)
        {
            return Addressables.LoadAssetAsync<TObject>(location);
        }

        /// <summary>
        /// The callback runs once per loaded asset; mode decides how locations for several keys
        /// combine, for example Intersection keeps only assets matching every key.
        /// </summary>
        public AsyncOperationHandle<IList<TObject>> LoadAssets<TObject>(IList<object> keys, System.Action<TObject> callback, Addressables.MergeMode mode)
        {
            return Addressables.LoadAssetsAsync<TObject>(keys, callback,mode);
        }

        public AsyncOperationHandle<IList<TObject>> LoadAssets<TObject>(object key, System.Action<TObject> callback)
        {
            return Addressables.LoadAssetsAsync<TObject>(key, callback);
        }

        public AsyncOperationHandle<IList<TObject>> LoadAssets<TObject>(IList<IResourceLocation> locations, System.Action<TObject> callback)
        {
            return Addressables.LoadAssetsAsync<TObject>(locations, callback);
        }

        /// <summary>
        /// Adds a further catalog; once the handle completes its locator joins ResourceLocators.
        /// </summary>
        public AsyncOperationHandle<IResourceLocator> LoadContentCatalog(string catalogPath, string providerSuffix = null)
        {
            return Addressables.LoadContentCatalogAsync(catalogPath, providerSuffix);
        }

        /// <summary>
        /// Resolves keys to locations without loading anything; the locations can be fed to the
        /// location-based LoadAsset, LoadAssets or Instantiate overloads.
        /// </summary>
        public AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocations(IList<object> keys, Addressables.MergeMode mode)
        {
            return Addressables.LoadResourceLocationsAsync(keys, mode);
        }

        public AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocations(object key)
        {
            return Addressables.LoadResourceLocationsAsync(key);
        }


        /// <summary>
        /// Single mode replaces the loaded scenes; with activateOnLoad false the scene stays
        /// inactive until its SceneInstance is activated.
        /// </summary>
        public AsyncOperationHandle<SceneInstance> LoadScene(IResourceLocation location, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        {
            return Addressables.LoadSceneAsync(location, loadMode, activateOnLoad, priority);
        }

        public AsyncOperationHandle<SceneInstance> LoadScene(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        {
            return Addressables.LoadSceneAsync(key, loadMode, activateOnLoad, priority);
        }

        /// <summary>
        /// With autoReleaseHandle true the unload handle releases itself on completion, so the
        /// caller need not call Release on it.
        /// </summary>
        public AsyncOperationHandle<SceneInstance> UnloadScene(AsyncOperationHandle handle, bool autoReleaseHandle = true)
        {
            return Addressables.UnloadSceneAsync(handle, autoReleaseHandle);
        }

        public AsyncOperationHandle<SceneInstance> UnloadScene(SceneInstance scene, bool autoReleaseHandle = true)
        {
            return Addressables.UnloadSceneAsync(scene, autoReleaseHandle);
        }

        public AsyncOperationHandle<SceneInstance> UnloadScene(AsyncOperationHandle<SceneInstance> handle, bool autoReleaseHandle = true)
        {
            return Addressables.UnloadSceneAsync(handle, autoReleaseHandle);
        }

        /// <summary>
        /// For handles from LoadAsset, LoadAssets, DownloadDependencies and similar loads;
        /// instances from Instantiate go through ReleaseInstance instead.
        /// </summary>
        public void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            Addressables.Release(handle);
        }

        public void Release(AsyncOperationHandle handle)
        {
            Addressables.Release(handle);
        }

        /// <summary>
        /// Releases by the loaded asset itself, which is how assets from AALoader.LoadAsync are
        /// freed since that loader drops the handle.
        /// </summary>
        public void Release<TObject>(TObject obj)
        {
            Addressables.Release(obj);
        }

        public void ReleaseInstance(AsyncOperationHandle handle)
        {
            Addressables.ReleaseInstance(handle);
        }

        public void ReleaseInstance(AsyncOperationHandle<GameObject> handle)
        {
            Addressables.ReleaseInstance(handle);
        }

        /// <summary>
        /// Returns false when Addressables does not track the instance, as happens when it was
        /// created with trackHandle false.
        /// </summary>
        public bool ReleaseInstance(GameObject instance)
        {
            return Addressables.ReleaseInstance(instance);
        }

        /// <summary>
        /// Expands tokens written in curly braces within id into their runtime values.
        /// </summary>
        public string ResolveInternalId(string id)
        {
            return Addressables.ResolveInternalId(id);
        }

    }
}

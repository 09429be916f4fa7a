/*
 * Game is the persistent entry object that creates and registers the managers and forwards Unity's
 * frame and application callbacks. Managers live in mgrDict, keyed by their type's short name. The
 * AddMgr overloads return an existing entry or add a new one, GetMgr reads entries, and some
 * managers are also cached in public static fields. Awake registers the event bus and the saver.
 * Start registers the rest in a fixed order and then starts Addressables initialization on the
 * loader. After OnDestroy sets the quitting flag, Instance and most registry calls return null or
 * default.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace ETModel
{
    /// <summary> 游戏框架入口，初始化 </summary>
    public class Game : NeeMono, ISingleton
    {
        private static Game _instance;

        private static object _lock = new object();

        /// <summary>
        /// Set only in OnDestroy and never cleared, so Instance returns null from then on instead
        /// of creating a new Game.
        /// </summary>
        private static bool applicationIsQuitting = false;

        /// <summary>
        /// Serialized names of the managers registered through the NeeManager and object overloads
        /// of AddMgr, so they show in the Inspector.
        /// </summary>
        [SerializeField]
        private List<string> mgrNameList = new List<string>();

        public static LoaderMgr aaMgr;
        public static UIMgr uiMgr;
        public static SaverMgr SaveComponent;
        public static DelegateMgr delegateMgr;
        public static UIMgr UIComponent;
        public static LocalizeMgr localizationComponent;

        public static ETModel.Encore.GameSingletonMgrComp SingletonMgrComp;
        public static ETModel.Encore.GameProcessMgrComp GameProcessMgrComp;

        /// <summary>
        /// Keyed by Type.Name, not the full name, so two manager types with the same short name in
        /// different namespaces share one entry. The second AddMgr returns the first one.
        /// </summary>
        private Dictionary<string, ISingleton> mgrDict;

        public static bool isInited;
        #region 原方法

        /// <summary> Game单例 </summary>
        public static Game Instance
        {
            get
            {
                if (applicationIsQuitting)
                    return null;

                // The lock serializes finding and creating the instance, so two callers cannot
                // both create one.
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        //查找存在的实例
                        _instance = (Game)FindObjectOfType(typeof(Game));

                        //防止其他未销毁的单例出现
                        if (FindObjectsOfType(typeof(Game)).Length > 1)
                        {
                            // With more than one Game in the scenes, one of them is returned as is
                            // and nothing is created.
                            return _instance;
                        }
                        //创建新的实例
                        if (_instance == null)
                        {
                            // No Game exists: a new GameObject gets one and DontDestroyOnLoad
                            // keeps it across scene loads.
                            var singleton = new GameObject();
                            _instance = singleton.AddComponent<Game>();
                            singleton.name = $"(singleton) {typeof(Game)}";
                            DontDestroyOnLoad(singleton);
                        }
                    }

                    return _instance;
                }
            }
        }

        /// <summary>
        /// Unity also destroys this object when the application quits, so the flag stops later
        /// calls from other objects' teardown from recreating a Game.
        /// </summary>
        protected override void OnDestroy()
        {
            applicationIsQuitting = true;
        }

        public static void DestroyGameobject(Component component)
        {
            // Objects the loader reports it did not create, or any object when no loader is
            // registered, are destroyed directly.
            if (!(Game.GetMgr<LoaderMgr>()?.ReleaseInstance(component.gameObject) ?? false))
            {
                //资源管理器不托管的资源销毁
                Destroy(component.gameObject);
            }
        }

        /// <summary>
        /// For MonoBehaviour managers: returns the registered entry if its name is present,
        /// otherwise adds a new component to the Game object. This overload does not put that
        /// component into mgrDict, so GetMgr finds it only if it is registered some other way.
        /// </summary>
        public static T AddMgr<T>() where T : MonoBehaviour, ISingleton
        {
            // The field has no initializer, so every accessor creates the dictionary on first use.
            Instance.mgrDict = Instance.mgrDict ?? new Dictionary<string, ISingleton>();

            var type = typeof(T);

            if (Instance.mgrDict.ContainsKey(type.Name))
            {
                Log.Test($"mgr exist : {type}");
                return (T)Instance.mgrDict[type.Name];
            }

            return Instance.gameObject.AddComponent<T>();
        }

        /// <summary>
        /// For plain NeeManager classes: builds one with new T() and registers it; returns default
        /// once quitting.
        /// </summary>
        public static T AddMgr<T>(bool isUpdate = false) where T : NeeManager, new()
        {
            if (applicationIsQuitting)
                return default;

            Instance.mgrDict = Instance.mgrDict ?? new Dictionary<string, ISingleton>();

            var type = typeof(T);

            if (Instance.mgrDict.ContainsKey(type.Name))
            {
                Log.Test($"mgr exist : {type}");
                return (T)Instance.mgrDict[type.Name];
            }

            var component = new T();

            //需要持久化的资源要使用 Instance.AddMgr方法
            //非持久化的资源需要使用相应的管理器进行卸载
            Instance.mgrDict.Add(type.Name, component);
            Instance.mgrNameList.Add(type.Name);

            return component;
        }

        /// <summary>
        /// Registers an existing object under typeof(T).Name, the static type argument, not obj's
        /// runtime type. If that name is taken, obj is ignored and the existing entry is returned.
        /// </summary>
        public static T AddMgr<T>(T obj) where T : ISingleton
        {
            if (applicationIsQuitting)
                return default;

            Instance.mgrDict = Instance.mgrDict ?? new Dictionary<string, ISingleton>();

            var type = typeof(T);

            if (Instance.mgrDict.ContainsKey(type.Name))
            {
                Log.Test($"mgr exist : {type}");
                return (T)Instance.mgrDict[type.Name];
            }

            //需要持久化的资源要使用 Instance.AddMgr方法
            //非持久化的资源需要使用相应的管理器进行卸载
            Instance.mgrDict.Add(type.Name, obj);
            Instance.mgrNameList.Add(type.Name);

            return obj;
        }

        /// <summary>
        /// A missing manager is logged as an error and default is returned (null for classes),
        /// which is why DestroyGameobject calls it with ?.
        /// </summary>
        public static T GetMgr<T>() where T : ISingleton
        {
            if (applicationIsQuitting)
                return default;

            Instance.mgrDict = Instance.mgrDict ?? new Dictionary<string, ISingleton>();

            var type = typeof(T);
            ISingleton value = null;

            if (Instance.mgrDict.TryGetValue(type.Name, out value))
            {
                return (T)value;
            }

            Log.Error($"mgr not exist : {type}");
            return default;
        }

        /// <summary>
        /// Same lookup, but success comes back as the return value. On failure value is default and
        /// the error is still logged.
        /// </summary>
        public static bool GetMgr<T>(out T value) where T : ISingleton
        {
            if (applicationIsQuitting)
            {
                value = default;
                return false;
            }

            Instance.mgrDict = Instance.mgrDict ?? new Dictionary<string, ISingleton>();

            var type = typeof(T);

            if (Instance.mgrDict.TryGetValue(type.Name, out var _v))
            {
                value = (T)_v;
                return true;
            }

            Log.Error($"mgr not exist : {type}");
            value = default;
            return false;
        }

        /// <summary>
        /// Static events raised from this object's Update and FixedUpdate, so subscribers get
        /// per-frame calls without being MonoBehaviours. Being static, subscriptions stay until
        /// removed.
        /// </summary>
        public static event Action onUpdate;

        public static event Action onFixedUpdate;

        /// <summary>
        /// The start: the event bus and the saver first (managers subscribe in their constructors
        /// and Awakes), then Fire is open.
        /// </summary>
        private void Awake()
        {
            delegateMgr = AddMgr<DelegateMgr>();
            SaveComponent = AddMgr<SaverMgr>();
            // isInited is set only after both registrations, so code that checks it can rely on
            // delegateMgr and SaveComponent being present.
            isInited = true;
        }

        /// <summary>
        /// Runs after every scene object's Awake, so scene managers (UIMgr with its layers …) are
        /// registered and AddMgr returns them. ConfigMgr and LoaderMgr each move the preload chain
        /// one step (ConfigMgr in its Awake, LoaderMgr once Addressables is ready).
        /// </summary>
        private void Start()
        {
            // Order matters: PlayerMoneyMgrComp's Awake calls GetMgr<SaverMgr>, registered in
            // Awake. LoaderMgr is added first, but InitiallizeAA runs last, after every other
            // manager here is registered.
            aaMgr = AddMgr<LoaderMgr>();
            GameProcessMgrComp = AddMgr<ETModel.Encore.GameProcessMgrComp>();
            AddMgr<ConfigMgr>();
            localizationComponent = AddMgr<LocalizeMgr>();
            // uiMgr and UIComponent refer to the same instance.
            uiMgr = UIComponent = AddMgr<UIMgr>();
            AddMgr<PlayerMoneyMgrComp>();
            SingletonMgrComp = AddMgr<ETModel.Encore.GameSingletonMgrComp>();
            AddMgr<EncoreAudioMgrComp>();
            AddMgr<ETModel.Encore.EncoreMainMgrComp>();
            AddMgr<ETModel.Encore.LevelFragMgrComp>();
            AddMgr<ETModel.Encore.BlockMainMgr>();
            AddMgr<ETModel.Encore.EnocreRecordDataMgrComp>();
            AddMgr<ETModel.Encore.SDK_FaceBookComponent>();
            AddMgr<ETModel.Encore.SDK_IronSourceMgrComp>();
            AddMgr<ETModel.Encore.SDK_RateMyAppMgrComp>();
            AddMgr<ETModel.Encore.SDK_VibrationMgrComp>();
            AddMgr<ETModel.Encore.SDK_InAppPurchase>();
            aaMgr.InitiallizeAA();
        }

        private void OnApplicationPause(bool pause)
        {
            // ?. skips the event while delegateMgr is still null.
            delegateMgr?.Fire(new AllDelegate.GamePauseOrFocus { isPause = pause, fromPause = true });
        }

        private void OnApplicationFocus(bool focus)
        {
            // Losing focus (focus false) is reported as isPause true with fromPause false, so
            // handlers can tell it apart from a real pause.
            delegateMgr?.Fire(new AllDelegate.GamePauseOrFocus { isPause = !focus, fromPause = false });
        }

        private void Update()
        {
            onUpdate?.Invoke();
        }

        private void FixedUpdate()
        {
            onFixedUpdate?.Invoke();
        }
        #endregion 原方法
    }

}

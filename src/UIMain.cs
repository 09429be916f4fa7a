/*
 * Panel controller that registers with UIMgr in Awake and switches between Closed and Showed
 * through a small MyFsm. Show and CloseOrRemove fire the triggers. The entry action raises
 * onShowing or onClosing and waits showDelay or closeDelay seconds, after which onShowed or
 * onClosed fires and UIMgr re-parents the panel to its layer or to Hiden. Child IUISub components
 * are attached with AddSub, which wires their four callbacks into these events.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using NaughtyAttributes;
using System.Collections.Generic;
using UniRx.Async;
using Stateless;
using Sirenix.OdinInspector;

namespace ETModel
{
    [ScrptsOrder(EScriptsOrder.Main)]
    public class UIMain : NeeMono, IUIMain, IMain<IUISub>
    {
        /// <summary>
        /// Values start at 1 so that -1 can serve as MyFsm's any or default slot.
        /// </summary>
        public enum Trigger
        {
            Default = -1,

            Close = 1,
            Show,
        }

        public enum State
        {
            Any = -1,

            Closed = 1,
            Showed,
        }

        public MyFsm<State, Trigger> fsm;

        public State _fsmState;

        [ShowInInspector]
        public State FsmState
        {
            get
            {
                if (fsm != null)
                    return fsm.State;
                else
                    return State.Closed;
            }
        }

        [EnumName("当前图层")]
        public EWindowLayer currentLayer = EWindowLayer.Still;

        [EnumName("默认图层")]
        public EWindowLayer defaultLayer = EWindowLayer.Still;

        [NeeField("显示用时")]
        [Range(0, 2)]
        public float showDelay;
        [NeeField("关闭用时")]
        [Range(0, 2)]
        public float closeDelay;

        [NeeField("面板名称"), SerializeField]
        private string uiType;

        // 是否生成时关闭？？
        [NeeField("初始关闭")]
        public bool awakeHideen = false;

        [SerializeField]
        List<UISub> uisubList;

        /// <summary>
        /// Reads currentLayer, which this class never assigns, so the default Still counts as
        /// showing.
        /// </summary>
        public bool IsShowing { get { return currentLayer != EWindowLayer.Hiden; } }

        public string UIType
        {
            get
            {
                if (string.IsNullOrEmpty(uiType))
                    uiType = gameObject.name;

                return uiType;
            }
        }

        UIMgr mgr;

        /// <summary>
        /// In the editor, uiType is always overwritten with the GameObject name.
        /// </summary>
        void OnValidate()
        {
            uiType = gameObject.name;
        }

        void Awake()
        {
            fsm = new MyFsm<State, Trigger>(State.Any, State.Closed);

            // Each state is configured with Any for its own trigger, which Show and CloseOrRemove
            // fire through FireAnyAsync.
            fsm.Configure(State.Closed)
                .Any(Trigger.Close)
                .OnEntryAsync(OnEnterAsync)
                .OnActivateAsync(OnActivate);

            fsm.Configure(State.Showed)
                .Any(Trigger.Show)
                .OnEntryAsync(OnEnterAsync)
                .OnActivateAsync(OnActivate);

            mgr = Game.GetMgr<UIMgr>();
            // UIMgr has to exist by Awake; Start then immediately asks it to show or close this
            // panel by uiType.
            mgr.AddUIMain(this, defaultLayer, uiType);
        }

        protected virtual void Start()
        {
            if (awakeHideen)
            {
                mgr.Close(uiType, false);
            }
            else
            {
                mgr.Show(uiType);
            }
        }

        /// <summary>
        /// With closeDelay 0.5, onClosing runs first and the close entry completes half a second
        /// later.
        /// </summary>
        async UniTask OnEnterAsync()
        {
            _fsmState = FsmState;
            switch (FsmState)
            {
                case State.Closed:
                    onClosing?.Invoke();
                    await UniTask.Delay(TimeSpan.FromSeconds(closeDelay));
                    break;
                case State.Showed:
                    onShowing?.Invoke();
                    await UniTask.Delay(TimeSpan.FromSeconds(showDelay));
                    break;
            }

        }

        async UniTask OnActivate()
        {
            await UniTask.Yield();
        }

        /// <summary>
        /// The initial empty handlers keep these events non-null, so the checks in Show and
        /// CloseOrRemove pass.
        /// </summary>
        public event Action onShowing = async () => { };
        public event Action onClosing = async () => { };
        public event Action onShowed = () => { };
        public event Action onClosed = () => { };


        #region AddComp

        /// <summary>
        /// Keyed by exact runtime type, so GetSub&lt;T&gt; finds a sub only when T is that exact
        /// type, not a base type or interface.
        /// </summary>
        protected Dictionary<Type, IUISub> _compDict = new Dictionary<Type, IUISub>();
        /// <summary>
        /// Mirror of RemoveSub: one sub per runtime type, a second of the same type is ignored.
        /// </summary>
        public void AddSub<T>(T comp) where T : IUISub
        {
            Type t = comp.GetType();
            if (_compDict.ContainsKey(t))
                return;
            _compDict.Add(t, comp);
            onShowing += comp.OnShowing;
            onClosing += comp.OnClosing;
            onClosed += comp.OnClosed;
            onShowed += comp.OnShowed;

            uisubList = uisubList ?? new List<UISub>();
            if (comp is UISub sub && !uisubList.Contains(sub))
                uisubList.Add(sub);
        }
        public void RemoveSub<T>(T comp) where T : IUISub
        {
            Type t = comp.GetType();
            if (_compDict.TryGetValue(t, out var com))
            {
                onShowing -= com.OnShowing;
                onClosing -= com.OnClosing;
                onClosed -= com.OnClosed;
                onShowed -= com.OnShowed;

                _compDict.Remove(t);
                // Removes the stored instance, which may be a different object of the same type
                // than comp.
                uisubList.Remove(com as UISub);
            }
        }

        public void TryGetSub<T>(out T t) where T : class, IUISub
        {
            if (_compDict.TryGetValue(typeof(T), out var com))
            {
                t = com as T;
                return;
            }
            t = default;
        }

        public T GetSub<T>() where T : class, IUISub
        {
            // Throws KeyNotFoundException when no sub of exactly type T was added; TryGetSub gives
            // null instead.
            return _compDict[typeof(T)] as T;
        }

        #endregion



        public virtual async UniTask Show()
        {
            // The GameObject is activated before the transition, and re-parenting to defaultLayer
            // happens only from the Hiden layer.
            gameObject.SetActive(true);

            if (!IsShowing)
                mgr.SetViewParent(this, defaultLayer);

            if (onShowing != null)
            {
                await fsm.FireAnyAsync(Trigger.Show);

                // onShowed is skipped if another trigger moved the machine during showDelay.
                if (fsm.State == State.Showed)
                    onShowed?.Invoke();
            }

        }
        /// <summary>
        /// With isToRemove, the panel keeps its layer and onClosed is not raised; this method
        /// destroys and deregisters nothing.
        /// </summary>
        public virtual async UniTask CloseOrRemove(bool isToRemove = false)
        {

            if (onClosing != null)
            {
                await fsm.FireAnyAsync(Trigger.Close);
            }

            if (fsm.State == State.Closed)
            {
                if (!isToRemove)
                {
                    mgr.SetViewParent(this, EWindowLayer.Hiden);


                    onClosed?.Invoke();
                }
            }



        }
    }

}

/*
 * Abstract base for a component that must sit beside a UIMain. It registers itself with that
 * UIMain on Awake and unregisters on destroy. Subclasses override its empty virtual hooks around
 * closing and showing.
 */
using UnityEngine;


namespace ETModel
{
    [RequireComponent(typeof(UIMain))]
    [ScrptsOrder(EScriptsOrder.Sub,0)]
    public abstract class UISub : NeeMono ,IUISub, ISub<IUIMain>
    {
        public IUIMain Main { get;set; }
        #region 属性

        public UIMain main
        {
            get
            {
                // Fetches the UIMain lazily, so main works even when read before Awake has set
                // Main.
                Main = Main ?? GetComponent<UIMain>();
                return Main as UIMain;
            }
        }

        #endregion


        #region 生命周期

        protected virtual void Awake()
        {
            Main = GetComponent<UIMain>();
            (Main as UIMain)?.AddSub<UISub>(this);

        }

        protected override void OnDestroy()
        {
            (Main as UIMain)?.RemoveSub<UISub>(this);
            base.OnDestroy();
        }

        #endregion

        public virtual  void  OnClosing(){}

        public virtual void OnShowing() { }

        public virtual void OnClosed() { }

        public virtual void OnShowed() { }
    }
}

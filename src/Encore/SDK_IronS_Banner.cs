/*
 * Banner ad for IronSource: Show and Hide call the agent's displayBanner and hideBanner, while
 * Load only logs and isReady is always true.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ETModel.Encore
{
    public class SDK_IronS_Banner : SDK_IronS_Ad
    {
        SDK_IronSourceMgrComp mgr;
        /// <summary>
        /// Reports ready unconditionally, so callers never wait for a banner load.
        /// </summary>
        public override bool isReady => true;

        /// <summary>
        /// Each construction adds these handlers to IronSource's static events again, so every
        /// instance receives every banner callback. The handlers only write to the log.
        /// </summary>
        public SDK_IronS_Banner()
        {
            IronSourceEvents.onBannerAdLoadedEvent += BannerAdLoadedEvent;
            IronSourceEvents.onBannerAdLoadFailedEvent += BannerAdLoadFailedEvent;
            IronSourceEvents.onBannerAdClickedEvent += BannerAdClickedEvent;
            IronSourceEvents.onBannerAdScreenPresentedEvent += BannerAdScreenPresentedEvent;
            IronSourceEvents.onBannerAdScreenDismissedEvent += BannerAdScreenDismissedEvent;
            IronSourceEvents.onBannerAdLeftApplicationEvent += BannerAdLeftApplicationEvent;
            mgr = mgr ?? Game.GetMgr<SDK_IronSourceMgrComp>();
        }
        /// <summary>
        /// toHide is not read, and every call hides the banner.
        /// </summary>
        public override void Hide(bool toHide = false)
        {
            Debug.Log("unity-script: Hide banner");
            IronSource.Agent.hideBanner();
        }
        public override void Load()
        {
            Debug.Log("unity-script: Load banner");
        }
        public override void Show()
        {
            Debug.Log("unity-script: Show banner");
            IronSource.Agent.displayBanner();
        }
        void BannerAdLoadedEvent()
        {
            Debug.Log("unity-script: BannerAdLoadedEvent");
        }

        void BannerAdLoadFailedEvent(IronSourceError error)
        {
            Debug.Log("unity-script: BannerAdLoadFailedEvent : " + error.ToString());
        }

        void BannerAdClickedEvent()
        {
            Debug.Log("unity-script: BannerAdClickedEvent ");
        }

        void BannerAdScreenPresentedEvent()
        {
            Debug.Log("unity-script: BannerAdScreenPresentedEvent ");
        }

        void BannerAdScreenDismissedEvent()
        {
            Debug.Log("unity-script: BannerAdScreenDismissedEvent ");
        }

        void BannerAdLeftApplicationEvent()
        {
            Debug.Log("unity-script: BannerAdLeftApplicationEvent ");
        }
    }
}

/*
 * Interstitial ad for IronSource: Load requests an interstitial from the agent, isReady asks
 * whether one is loaded, and Show displays it only when it is ready. Hide only logs, and every SDK
 * callback handled here only writes to the log.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
namespace ETModel.Encore
{
    public class SDK_IronS_Video : SDK_IronS_Ad
    {
        SDK_IronSourceMgrComp mgr;
        /// <summary>
        /// Queried from the agent on each read rather than cached.
        /// </summary>
        public override bool isReady
        {
            get
            {
                return IronSource.Agent.isInterstitialReady();
            }
        }

        /// <summary>
        /// Handlers join IronSource's static interstitial events once per constructed instance.
        /// </summary>
        public SDK_IronS_Video()
        {
            IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
            IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
            IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
            IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
            IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
            IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
            mgr = mgr ?? Game.GetMgr<SDK_IronSourceMgrComp>();
        }

        public override void Hide(bool toHide = false)
        {
            Debug.Log("unity-script: Hide SDK_IronS_Video");
        }

        /// <summary>
        /// Requests an interstitial; Show displays one only after the agent reports it ready.
        /// </summary>
        public override void Load()
        {
            Debug.Log("unity-script: Load SDK_IronS_Video");
            IronSource.Agent.loadInterstitial();
        }
        public override void Show()
        {
            Debug.Log("unity-script: Show SDK_IronS_Video");
            // When nothing is ready, the call logs and returns without loading one.
            if (IronSource.Agent.isInterstitialReady())
                IronSource.Agent.showInterstitial();
            else
                Debug.Log("unity-script: IronSource.Agent.isInterstitialReady - False");
        }

        void InterstitialAdReadyEvent()
        {
            Debug.Log("unity-script: I got InterstitialAdReadyEvent");
        }

        /// <summary>
        /// Load failures are only logged, and no new load is started here.
        /// </summary>
        void InterstitialAdLoadFailedEvent(IronSourceError error)
        {
            Debug.Log("unity-script: I got InterstitialAdLoadFailedEvent, code: " + error.getCode() + ", description : " + error.getDescription());
        }

        void InterstitialAdShowSucceededEvent()
        {
            Debug.Log("unity-script: I got InterstitialAdShowSucceededEvent");
        }

        void InterstitialAdShowFailedEvent(IronSourceError error)
        {
            Debug.Log("unity-script: I got InterstitialAdShowFailedEvent, code :  " + error.getCode() + ", description : " + error.getDescription());
        }

        void InterstitialAdClickedEvent()
        {
            Debug.Log("unity-script: I got InterstitialAdClickedEvent");
        }

        void InterstitialAdOpenedEvent()
        {
            Debug.Log("unity-script: I got InterstitialAdOpenedEvent");
        }

        void InterstitialAdClosedEvent()
        {
            Debug.Log("unity-script: I got InterstitialAdClosedEvent");
        }
    }
}

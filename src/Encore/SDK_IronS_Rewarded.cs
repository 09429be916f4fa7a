/*
 * Rewarded video ad for IronSource: readiness and showing go through the agent's rewarded-video
 * calls. The reward callback hands control back to SDK_IronSourceMgrComp by invoking its rewards
 * delegate. Load and Hide only log.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ETModel.Encore
{
    public class SDK_IronS_Rewarded : SDK_IronS_Ad
    {
        SDK_IronSourceMgrComp mgr;

        /// <summary>
        /// Asks the SDK on each read rather than caching, so it follows availability changes.
        /// </summary>
        public override bool isReady
        {
            get
            {
                return IronSource.Agent.isRewardedVideoAvailable();
            }
        }

        /// <summary>
        /// Handlers are added to IronSource's static events per instance, so with two instances,
        /// one reward invokes rewards twice.
        /// </summary>
        public SDK_IronS_Rewarded()
        {
            IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
            IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
            IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
            IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
            IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
            IronSourceEvents.onRewardedVideoAdClickedEvent += RewardedVideoAdClickedEvent;
            mgr = mgr ?? Game.GetMgr<SDK_IronSourceMgrComp>();
        }

        /// <summary>
        /// The only handler that does more than log. It fetches the manager again if the
        /// constructor lookup found none, then invokes its rewards delegate; the amount and name
        /// are only logged.
        /// </summary>
        void RewardedVideoAdRewardedEvent(IronSourcePlacement ssp)
        {
            Debug.Log("unity-script: I got RewardedVideoAdRewardedEvent, amount = " + ssp.getRewardAmount() + " name = " + ssp.getRewardName());
            mgr = mgr ?? Game.GetMgr<SDK_IronSourceMgrComp>();
            mgr.rewards.Invoke();
        }

        public override void Hide(bool toHide = false)
        {
            Debug.Log("unity-script: Hide SDK_IronS_Rewarded");
        }

        public override void Load()
        {
            Debug.Log("unity-script: Load SDK_IronS_Rewarded");
        }

        /// <summary>
        /// Shows only when a video is available; otherwise it only logs.
        /// </summary>
        public override void Show()
        {
            Debug.Log("unity-script: Show SDK_IronS_Rewarded");
            if (IronSource.Agent.isRewardedVideoAvailable())
                IronSource.Agent.showRewardedVideo();
            else
                Debug.Log("unity-script: IronSource.Agent.isRewardedVideoAvailable - False");
        }
        void RewardedVideoAdOpenedEvent()
        {
            Debug.Log("unity-script: I got RewardedVideoAdOpenedEvent");
        }

        void RewardedVideoAdClosedEvent()
        {
            Debug.Log("unity-script: I got RewardedVideoAdClosedEvent");
        }

        void RewardedVideoAvailabilityChangedEvent(bool canShowAd)
        {
            Debug.Log("unity-script: I got RewardedVideoAvailabilityChangedEvent, value = " + canShowAd);
        }

        void RewardedVideoAdStartedEvent()
        {
            Debug.Log("unity-script: I got RewardedVideoAdStartedEvent");
        }

        void RewardedVideoAdEndedEvent()
        {
            Debug.Log("unity-script: I got RewardedVideoAdEndedEvent");
        }

        /// <summary>
        /// Failures are logged with the SDK's code and description and are not reported to the
        /// manager.
        /// </summary>
        void RewardedVideoAdShowFailedEvent(IronSourceError error)
        {
            Debug.Log("unity-script: I got RewardedVideoAdShowFailedEvent, code :  " + error.getCode() + ", description : " + error.getDescription());
        }

        void RewardedVideoAdClickedEvent(IronSourcePlacement ssp)
        {
            Debug.Log("unity-script: I got RewardedVideoAdClickedEvent, name = " + ssp.getRewardName());
        }
    }
}

// Stand-in for the IronSource Unity SDK (global namespace) (SDK replaced; see README): no network. Calls are recorded;
// loads succeed at the next frame; shows raise the SDK's events, in its documented order, at the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IronSourceError
{
    readonly int code;
    readonly string description;
    public IronSourceError(int errorCode, string errorDescription) { code = errorCode; description = errorDescription; }
    public int getCode() => code;
    public string getDescription() => description;
    public override string ToString() => code + " : " + description;
}

/// <summary>
/// The SDK's placement also returns its name through getPlacementName; this stub keeps the name but
/// has no getter for it.
/// </summary>
public class IronSourcePlacement
{
    readonly string placementName, rewardName;
    readonly int rewardAmount;
    public IronSourcePlacement(string placementName, string rewardName, int rewardAmount)
    { this.placementName = placementName; this.rewardName = rewardName; this.rewardAmount = rewardAmount; }
    public string getRewardName() => rewardName;
    public int getRewardAmount() => rewardAmount;
}

public enum IronSourceBannerPosition { TOP = 1, BOTTOM = 2 }

public class IronSourceBannerSize
{
    public static readonly IronSourceBannerSize BANNER = new IronSourceBannerSize("BANNER");
    readonly string description;
    public IronSourceBannerSize(string description) { this.description = description; }
    public override string ToString() => description;
}

public static class IronSourceEvents
{
    public static event Action onBannerAdLoadedEvent;
    public static event Action<IronSourceError> onBannerAdLoadFailedEvent;
    public static event Action onBannerAdClickedEvent;
    public static event Action onBannerAdScreenPresentedEvent;
    public static event Action onBannerAdScreenDismissedEvent;
    public static event Action onBannerAdLeftApplicationEvent;

    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event Action onInterstitialAdClickedEvent;
    public static event Action onInterstitialAdClosedEvent;

    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdStartedEvent;
    public static event Action onRewardedVideoAdEndedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdClickedEvent;

    static IronSourceEvents() { EngineLoop.ResetHooks += Clear; }

    // Handlers that the game adds stay until an engine reset (the SDK's events are static).
    static void Clear()
    {
        onBannerAdLoadedEvent = null; onBannerAdLoadFailedEvent = null; onBannerAdClickedEvent = null;
        onBannerAdScreenPresentedEvent = null; onBannerAdScreenDismissedEvent = null; onBannerAdLeftApplicationEvent = null;
        onInterstitialAdReadyEvent = null; onInterstitialAdLoadFailedEvent = null; onInterstitialAdOpenedEvent = null;
        onInterstitialAdShowSucceededEvent = null; onInterstitialAdShowFailedEvent = null; onInterstitialAdClickedEvent = null;
        onInterstitialAdClosedEvent = null; onRewardedVideoAvailabilityChangedEvent = null; onRewardedVideoAdOpenedEvent = null;
        onRewardedVideoAdStartedEvent = null; onRewardedVideoAdEndedEvent = null; onRewardedVideoAdRewardedEvent = null;
        onRewardedVideoAdClosedEvent = null; onRewardedVideoAdShowFailedEvent = null; onRewardedVideoAdClickedEvent = null;
    }

    internal static void BannerLoaded() => onBannerAdLoadedEvent?.Invoke();
    internal static void BannerLoadFailed(IronSourceError e) => onBannerAdLoadFailedEvent?.Invoke(e);
    internal static void InterstitialReady() => onInterstitialAdReadyEvent?.Invoke();
    internal static void InterstitialLoadFailed(IronSourceError e) => onInterstitialAdLoadFailedEvent?.Invoke(e);
    /// <summary>
    /// In the SDK, closed arrives only when the user dismisses the ad; this stub raises opened,
    /// show-succeeded and closed back to back in one frame, with nothing on screen.
    /// </summary>
    internal static void InterstitialShown() { onInterstitialAdOpenedEvent?.Invoke(); onInterstitialAdShowSucceededEvent?.Invoke(); onInterstitialAdClosedEvent?.Invoke(); }
    internal static void InterstitialShowFailed(IronSourceError e) => onInterstitialAdShowFailedEvent?.Invoke(e);
    internal static void RewardedAvailability(bool available) => onRewardedVideoAvailabilityChangedEvent?.Invoke(available);
    internal static void RewardedOpened() { onRewardedVideoAdOpenedEvent?.Invoke(); onRewardedVideoAdStartedEvent?.Invoke(); }
    /// <summary>
    /// Here ended, rewarded and closed always come together and in this order; with the SDK, closed
    /// waits for the user and may arrive before or after rewarded.
    /// </summary>
    internal static void RewardedFinished(IronSourcePlacement p)
    { onRewardedVideoAdEndedEvent?.Invoke(); onRewardedVideoAdRewardedEvent?.Invoke(p); onRewardedVideoAdClosedEvent?.Invoke(); }
    internal static void RewardedShowFailed(IronSourceError e) => onRewardedVideoAdShowFailedEvent?.Invoke(e);
}

public class IronSource
{
    static IronSource agent;
    public static IronSource Agent => agent ??= new IronSource();
    static IronSource() { EngineLoop.ResetHooks += () => agent = null; }

    // Stand-in state: every call in order, and what the SDK holds.
    public readonly List<string> Calls = new List<string>();
    public bool Initialized { get; private set; }
    public bool BannerLoaded { get; private set; }
    public bool BannerShown { get; private set; }
    bool interstitialReady, interstitialLoading, rewardedAvailable;

    void Record(string call) => Calls.Add(call);

    public void init(string appKey)
    {
        Record("init " + appKey);
        if (Initialized) return;
        Initialized = true;
        LoadRewarded();
    }

    /// <summary>
    /// In the SDK these calls reach the native layer, and validateIntegration writes its check to
    /// the device log; here each one is only recorded.
    /// </summary>
    public void shouldTrackNetworkState(bool track) => Record("shouldTrackNetworkState " + track);
    public void validateIntegration() => Record("validateIntegration");
    public void onApplicationPause(bool paused) => Record("onApplicationPause " + paused);

    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position)
    {
        Record("loadBanner " + size + " " + position);
        SdkQueue.NextFrame(() =>
        {
            if (!Initialized) { IronSourceEvents.BannerLoadFailed(NotInitialised()); return; }
            BannerLoaded = BannerShown = true;
            IronSourceEvents.BannerLoaded();
        });
    }

    public void displayBanner() { Record("displayBanner"); BannerShown = BannerLoaded; }
    public void hideBanner() { Record("hideBanner"); BannerShown = false; }

    public void loadInterstitial()
    {
        Record("loadInterstitial");
        if (interstitialLoading) return;
        interstitialLoading = true;
        SdkQueue.NextFrame(() =>
        {
            interstitialLoading = false;
            if (!Initialized) { IronSourceEvents.InterstitialLoadFailed(NotInitialised()); return; }
            interstitialReady = true;
            IronSourceEvents.InterstitialReady();
        });
    }

    public bool isInterstitialReady() => interstitialReady;

    public void showInterstitial()
    {
        Record("showInterstitial");
        bool ready = interstitialReady;
        interstitialReady = false;
        SdkQueue.NextFrame(() =>
        {
            if (ready) IronSourceEvents.InterstitialShown();
            else IronSourceEvents.InterstitialShowFailed(new IronSourceError(509, "No ads to show"));
        });
    }

    public bool isRewardedVideoAvailable() => rewardedAvailable;

    // After a show the SDK loads the next rewarded video by itself.
    public void showRewardedVideo()
    {
        Record("showRewardedVideo");
        if (!rewardedAvailable)
        {
            SdkQueue.NextFrame(() => IronSourceEvents.RewardedShowFailed(new IronSourceError(509, "No ads to show")));
            return;
        }
        rewardedAvailable = false;
        SdkQueue.NextFrame(() =>
        {
            IronSourceEvents.RewardedOpened();
            IronSourceEvents.RewardedAvailability(false);
            // The SDK reports the placement and reward set up for the app; this stub always
            // reports the same fixed placement, reward name and amount.
            IronSourceEvents.RewardedFinished(new IronSourcePlacement("DefaultRewardedVideo", "Virtual Item", 1));
            LoadRewarded();
        });
    }

    void LoadRewarded() => SdkQueue.NextFrame(() =>
    {
        if (rewardedAvailable) return;
        rewardedAvailable = true;
        IronSourceEvents.RewardedAvailability(true);
    });

    static IronSourceError NotInitialised() => new IronSourceError(508, "Init failure of the mediation/Network");
}

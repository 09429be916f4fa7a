// Stand-in for Facebook's Audience Network Unity SDK (namespace AudienceNetwork) (SDK replaced; see README): no network.
// LoadAd answers at the next frame (loaded, or an error for an empty placement id); Show raises the ad's callbacks in the SDK's
// order at the next frame; Dispose silences an ad.
using System;
using UnityEngine;

namespace AudienceNetwork
{
    public enum AdSize { BANNER_HEIGHT_50, BANNER_HEIGHT_90, RECTANGLE_HEIGHT_250 }
    public enum AdPosition { CUSTOM, TOP, BOTTOM }

    // Shared life of an ad object: registered, loading, loaded (valid), shown, disposed.
    public abstract class AdBase : IDisposable
    {
        public string PlacementId { get; }
        protected bool loaded, disposed;
        protected AdBase(string placementId) { PlacementId = placementId; }

        public void Register(GameObject gameObject) { }
        public bool IsValid() => loaded && !disposed;

        public void LoadAd()
        {
            SdkQueue.NextFrame(() =>
            {
                if (disposed) return;
                if (string.IsNullOrEmpty(PlacementId)) { Failed("Invalid placement id"); return; }
                loaded = true;
                Loaded();
            });
        }

        protected bool BeginShow()
        {
            if (!IsValid()) return false;
            loaded = false;
            return true;
        }

        // Runs the ad's show callbacks at the next frame, unless it has been disposed by then.
        protected void Later(Action callbacks) => SdkQueue.NextFrame(() => { if (!disposed) callbacks(); });

        protected abstract void Loaded();
        protected abstract void Failed(string error);

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            loaded = false;
        }
    }

    public sealed class AdView : AdBase
    {
        public Action AdViewDidLoad { get; set; }
        public Action<string> AdViewDidFailWithError { get; set; }
        public Action AdViewDidClick { get; set; }

        public AdView(string placementId, AdSize size) : base(placementId) { }

        public bool Show(AdPosition position) => IsValid();

        protected override void Loaded() => AdViewDidLoad?.Invoke();
        protected override void Failed(string error) => AdViewDidFailWithError?.Invoke(error);
    }

    public sealed class InterstitialAd : AdBase
    {
        public Action InterstitialAdDidLoad { get; set; }
        public Action<string> InterstitialAdDidFailWithError { get; set; }
        public Action InterstitialAdWillLogImpression { get; set; }
        public Action InterstitialAdDidClick { get; set; }
        public Action InterstitialAdDidClose { get; set; }
        public Action InterstitialAdActivityDestroyed { get; set; }

        public InterstitialAd(string placementId) : base(placementId) { }

        public bool Show()
        {
            if (!BeginShow()) return false;
            Later(() => { InterstitialAdWillLogImpression?.Invoke(); InterstitialAdDidClose?.Invoke(); });
            return true;
        }

        protected override void Loaded() => InterstitialAdDidLoad?.Invoke();
        protected override void Failed(string error) => InterstitialAdDidFailWithError?.Invoke(error);
    }

    public sealed class RewardedVideoAd : AdBase
    {
        public Action RewardedVideoAdDidLoad { get; set; }
        public Action<string> RewardedVideoAdDidFailWithError { get; set; }
        public Action RewardedVideoAdWillLogImpression { get; set; }
        public Action RewardedVideoAdDidClick { get; set; }
        public Action RewardedVideoAdComplete { get; set; }
        public Action RewardedVideoAdDidSucceed { get; set; }
        public Action RewardedVideoAdDidFail { get; set; }
        public Action RewardedVideoAdDidClose { get; set; }
        public Action RewardedVideoAdActivityDestroyed { get; set; }

        public RewardedVideoAd(string placementId) : base(placementId) { }

        // Without reward data there is no server-side validation, so DidSucceed/DidFail are not raised.
        public bool Show()
        {
            if (!BeginShow()) return false;
            Later(() => { RewardedVideoAdWillLogImpression?.Invoke(); RewardedVideoAdComplete?.Invoke(); RewardedVideoAdDidClose?.Invoke(); });
            return true;
        }

        protected override void Loaded() => RewardedVideoAdDidLoad?.Invoke();
        protected override void Failed(string error) => RewardedVideoAdDidFailWithError?.Invoke(error);
    }
}

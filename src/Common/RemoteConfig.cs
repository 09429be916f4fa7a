using System;

namespace ETModel.Common
{
    /// <summary>
    /// Ad settings that remote settings can override: cool-downs in seconds and the ad unit keys.
    /// </summary>
    [Serializable]
    public class RemoteConfig : IConfig
    {
        public long id;
        public long Id { get => id; set => id = value; }

        public int bannerCD;
        public int interstitialCD;
        public string bannerAd;
        public string interstitialAd;
        public string RewardedAd;
    }
}

/*
 * Drives Audience Network banner, interstitial and rewarded video ads from a single long-lived
 * manager, gated by player progress, remove-ads status and cooldown timers. Awake subscribes to
 * config and game events. OnConfigDown stores the remote config, starts the first interstitial
 * load and the Check polling loop. Update advances the timers each frame and keeps trying to show
 * a banner. The shared arrays are indexed 0 for interstitial, 1 for banner and 2 for rewarded.
 * Failed or closed interstitial and rewarded ads are disposed, flagged in isDisposedArr and
 * reloaded, and Check retries any reload that the five-second load throttle turned away.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using ETModel.Common;
using AudienceNetwork;
using System.Collections.Generic;
using UniRx.Async;

#pragma warning disable
namespace ETModel.Encore
{
    public class SDK_AudienceNetworkMgrComp : MonoMgr<SDK_AudienceNetworkMgrComp>
    {
        private InterstitialAd interstitial;
        private RewardedVideoAd rewarded;
        private AdView banner;
        /// <summary>
        /// Maps each placement key to the GameObject its ad is registered on, so repeated loads
        /// reuse one child object per key instead of creating a new one.
        /// </summary>
        Dictionary<string, GameObject> binderDict;
        /// <summary>
        /// Holds the reward callback for each rewarded placement key; Check only reloads a rewarded
        /// ad once a callback has been stored here.
        /// </summary>
        Dictionary<string, Action> rewardDict;
        /// <summary>
        /// Seconds since the last load attempt per ad type. Loads are refused below 5, and the
        /// starting value of 100 lets the first load go through at once.
        /// </summary>
        public float[] shortCD;
        /// <summary>
        /// Cooldown since the last show: index 0 is compared to interstitialCD and index 1 to
        /// bannerCD. Index 0 starts at 40, so with interstitialCD 60 the first interstitial can
        /// show after 20 more units.
        /// </summary>
        public float[] longCD;
        /// <summary>
        /// True while an ad slot has no live ad. All start true so Check and the ready checks treat
        /// nothing as loaded before the first load.
        /// </summary>
        public bool[] isDisposedArr;
        int bannerCD = 15;
        int interstitialCD = 60;
        /// <summary>
        /// Ready only when an ad object exists, the SDK reports it valid and its slot has not been
        /// flagged disposed since it was created.
        /// </summary>
        public bool isRewardedReady => rewarded != null && rewarded.IsValid() && !isDisposedArr[2];

        private RemoteConfig _remoteConfig;

        protected override void Awake()
        {
            base.Awake();
            Game.delegateMgr.Sub<ConfigMgr>(this, OnConfigDown);
            binderDict = new Dictionary<string, GameObject>();
            rewardDict = new Dictionary<string, Action>();
            shortCD = new float[] { 100, 100, 100 };
            longCD = new float[] { 40, 100 };
            isDisposedArr = new bool[] { true, true,true };
            Game.delegateMgr.Sub<AllDelegate.GameEnd>(this, OnEndUI);
            Game.delegateMgr.Sub<AllDelegate.GameStartNew>(this, OnNew);
            Game.delegateMgr.Sub<AllDelegate.GameStartRevive>(this, OnRevive);
            RemoteSettings.Updated += OnRemoteSettings;
        }

        /// <summary>
        /// Reads the cooldowns from Unity remote settings, falling back to 16 and 60. They are
        /// copied into the config only once OnConfigDown has stored it; before that they wait in
        /// the fields.
        /// </summary>
        private void OnRemoteSettings()
        {
            bannerCD = RemoteSettings.GetInt("bannerCD", 16);
            interstitialCD = RemoteSettings.GetInt("interstitialCD", 60);
            Log.Test("RemoteSettings Updated " + _remoteConfig);
            if (_remoteConfig != null) {
                _remoteConfig.bannerCD = bannerCD;
                _remoteConfig.interstitialCD = interstitialCD;
            }
        }

        public void RemoveAds()
        {
            banner?.Dispose();
            interstitial?.Dispose();
        }

        void OnNew(AllDelegate.GameStartNew obj)
        {
        }

        void OnRevive(AllDelegate.GameStartRevive obj)
        {
        }

        /// <summary>
        /// When the game ends with settlement, the banner is removed and its cooldown is set to 70
        /// percent of bannerCD. With bannerCD 16 it becomes 11.2, so Banner_Load can run again
        /// after 4.8 more units.
        /// </summary>
        private async void OnEndUI(AllDelegate.GameEnd obj)
        {
            if (obj.isToSettle)
            {
                banner?.Dispose();
                longCD[1] = _remoteConfig.bannerCD*0.7f;
            }
        }

        protected override void OnDestroy()
        {
            interstitial?.Dispose();
            rewarded?.Dispose();
            banner?.Dispose();
            rewardDict.Clear();
            binderDict.Clear();
        }

        /// <summary>
        /// Waits 30 frames before forcing a remote-settings update. The config then receives
        /// whatever cooldowns the fields hold, and OnRemoteSettings overwrites them if newer values
        /// arrive later.
        /// </summary>
        private async void OnConfigDown(ConfigMgr obj)
        {
            _remoteConfig = obj.GetOne<RemoteConfig>();
            await UniTask.DelayFrame(30, PlayerLoopTiming.Update);
            RemoteSettings.ForceUpdate();
            _remoteConfig.bannerCD = bannerCD;
            _remoteConfig.interstitialCD = interstitialCD;
            Interstital_Load(false);
            // Setting the banner cooldown to twice bannerCD puts it past the threshold, so the
            // first banner can load as soon as the other gates in Banner_Load allow.
            longCD[1] = _remoteConfig.bannerCD*2;
            // Check is started without being awaited and loops for the object's lifetime.
            Check();
        }

        /// <summary>
        /// Every 2 seconds it reloads any interstitial or rewarded slot still flagged disposed. It
        /// catches reloads that the 5-second throttle turned away right after a close or failure.
        /// </summary>
        async UniTask Check()
        {
            while (true)
            {
                await UniTask.Delay(2000);
                if (isDisposedArr[0])
                {
                    Interstital_Load(false);
                }

                if (isDisposedArr[2])
                {
                    if (rewardDict.TryGetValue(_remoteConfig.RewardedAd, out var reward))
                    {
                        Rewared_Load(false,reward);
                    }
                }
            }
        }


        private void Update()
        {
            var deltaTime = Time.deltaTime;
            if (Game.SingletonMgrComp.IsInGaming)
            {
                // During gameplay the cooldowns in longCD run at half speed, so with bannerCD 16 a
                // banner needs 32 seconds of play. The timers in shortCD still use the full frame
                // time.
                deltaTime /= 2;
            }

            for (int i = 0; i < shortCD.Length; i++)
            {
                shortCD[i] += Time.deltaTime;
            }

            for (int i = 0; i < longCD.Length; i++)
            {
                longCD[i] += deltaTime;
            }

            if (_remoteConfig != null)
            {
                // Called every frame; the gates inside Banner_Load decide whether anything
                // actually loads.
                Banner_Load(true);
            }
        }


        /// <summary>
        /// The banner loads only if the player has tried at least one level, is on level 3 or
        /// higher, has not removed ads, the banner cooldown has reached bannerCD and at least 5
        /// seconds have passed since the last banner load.
        /// </summary>
        public void Banner_Load(bool autoShow)
        {
            if (Game.SingletonMgrComp.levelTried < 1)
            {
                return;
            }

            if (Game.SingletonMgrComp.m_playerDt.currentLevel < 3)
            {
                return;
            }

            if (Game.SingletonMgrComp.m_playerDt.isRemoveAds)
            {
                return;
            }

            if (longCD[1] < _remoteConfig.bannerCD)
            {
                return;
            }

            if (shortCD[1]<5 )
            {
                return;
            }
            shortCD[1] = 0;
            // The previous banner is disposed before a new AdView replaces it, so only one banner
            // is alive at a time.
            banner?.Dispose();
            string key = _remoteConfig.bannerAd;

            banner = new AdView(key, AdSize.BANNER_HEIGHT_50);

            if (!binderDict.TryGetValue(key, out var obj))
            {
                obj = new GameObject("Banner");
                obj.transform.SetParent(this.gameObject.transform);
                binderDict.Add(key, obj);
            }

            banner.Register(obj);

            banner.AdViewDidLoad = (() =>
            {
                Log.Debug("Banner Loaded");
                if (autoShow)
                {
                    // Resetting the cooldown only when the banner is shown starts the bannerCD
                    // wait again before the next banner.
                    longCD[1] = 0;
                    banner?.Show(AdPosition.BOTTOM);
                    Log.Warning("Banner Show");
                }
            });
            banner.AdViewDidFailWithError = ((string x) => { Log.Debug("Banner Load error : " + x); });
            banner.AdViewDidClick = (() => { Log.Debug("Banner 点击"); });
            banner.LoadAd();
        }
/////////////////Intersitial/////////////////////////////

        public async void Interstital_Destroyed()
        {
            // Marking the slot disposed before the 5-frame wait means Check will retry if the
            // reload below is throttled.
            interstitial?.Dispose();
            isDisposedArr[0] = true;
            await UniTask.DelayFrame(5, PlayerLoopTiming.Update);
            Interstital_Load(false);
        }

        public async void Rewarded_Destroyed()
        {
            rewarded?.Dispose();
            isDisposedArr[2] = true;
            await UniTask.DelayFrame(5, PlayerLoopTiming.Update);
            Rewared_Load(false, rewardDict[_remoteConfig.RewardedAd]);
        }
        /// <summary>
        /// The throttle runs before the remove-ads check applies to autoShow, and isDisposedArr[0]
        /// is cleared as soon as the new ad object exists, even though it has not loaded yet.
        /// </summary>
        public void Interstital_Load(bool autoShow)
        {
            if (Game.SingletonMgrComp.m_playerDt.isRemoveAds)
            {
                return;
            }
            if (shortCD[0] < 5)
            {
                return;
            }

            shortCD[0] = 0;
            interstitial?.Dispose();

            string key = _remoteConfig.interstitialAd;

            interstitial = new InterstitialAd(key);
            isDisposedArr[0] = false;
            if (!binderDict.TryGetValue(key, out var obj))
            {
                obj = new GameObject("interstitial");
                obj.transform.SetParent(this.gameObject.transform);
                binderDict.Add(key, obj);
            }

            interstitial.Register(obj);
            interstitial.InterstitialAdDidLoad = (() =>
            {
                Log.Debug("插屏Loaded");
                if (autoShow)
                {
                    // The level and remove-ads state are checked again at load time, because they
                    // may have changed while the ad was loading.
                    if (Game.SingletonMgrComp.m_playerDt.isRemoveAds)
                    {
                        return;
                    }

                    if (Game.SingletonMgrComp.m_playerDt.currentLevel < 3)
                    {
                        return;
                    }

                    longCD[0] = 0;
                    interstitial?.Show();
                }
            });
            interstitial.InterstitialAdDidFailWithError = ((string x) =>
            {
                Log.Debug("插屏Load error : " + x);
                // A load failure follows the same dispose-and-reload path as a close.
                Interstital_Destroyed();
            });
            interstitial.InterstitialAdWillLogImpression = (() => { Log.Debug("插屏logged impression"); });
            interstitial.InterstitialAdDidClick = (() => { Log.Debug("插屏点击"); });
            interstitial.InterstitialAdDidClose = (() =>
            {
                Log.Debug("插屏 ad did close.");
                Interstital_Destroyed();
            });
            interstitial.InterstitialAdActivityDestroyed = (() => { Log.Debug("Game should resume.插屏 activity destroyed without being closed first."); });
            interstitial.LoadAd();
        }

        public void Interstital_Show()
        {
            if (Game.SingletonMgrComp.m_playerDt.isRemoveAds)
            {
                return;
            }
            if (Game.SingletonMgrComp.m_playerDt.currentLevel < 3)
            {
                return;
            }

            // Players who have not passed a level yet see interstitials only after 3 tries; for
            // example, passed 0 and tried 2 returns here, while tried 3 continues.
            if (Game.SingletonMgrComp.levelPassed < 1&& Game.SingletonMgrComp.levelTried<3)
            {
                return;
            }

            if (longCD[0] < _remoteConfig.interstitialCD)
            {
                return;
            }

            if (interstitial != null && interstitial.IsValid() && !isDisposedArr[0])
            {
                longCD[0] = 0;
                interstitial?.Show();
            }
            else
            {
                // If no valid ad is ready, the call only starts a load and shows nothing; a later
                // call shows it once loaded.
                Interstital_Load(false); 
            }
        }


////////////////////////////////////////////////////

//////////////Rewarded////////////////
        public void Rewared_Load(bool autoShow, Action rewards)
        {
          
            // Unlike the other ad types, rewarded loads skip the remove-ads and level checks and
            // are gated only by the 5-second throttle.
            if (shortCD[2] < 5)
            {
                return;
            }

            shortCD[2] = 0;
            rewarded?.Dispose();
            var key = _remoteConfig.RewardedAd;

            rewarded = new RewardedVideoAd(key);
            isDisposedArr[2] = false;

            if (!binderDict.TryGetValue(key, out var obj))
            {
                obj = new GameObject("Rewards");
                obj.transform.SetParent(this.gameObject.transform);
                binderDict.Add(key, obj);
            }

            // The callback is stored per key, so Check and Rewarded_Destroyed can reload the
            // rewarded ad with the same reward; Reward_Show puts its own reward there, and the
            // completed video grants the one stored.
            rewardDict[key] = rewards;
            rewarded.Register(obj);
            rewarded.RewardedVideoAdDidLoad = (() =>
            {
                Log.Debug("奖励 Loaded");
                if (autoShow)
                {
                    rewarded?.Show();
                }
            });
            rewarded.RewardedVideoAdDidFailWithError = ((string x) =>
            {
                Log.Debug("奖励 Load error : " + x);
                Rewarded_Destroyed();
            });
            rewarded.RewardedVideoAdWillLogImpression = (() => { Log.Debug("奖励 logged impression"); });
            rewarded.RewardedVideoAdDidClick = (() => { Log.Debug("奖励 点击"); });
            rewarded.RewardedVideoAdDidClose = (() =>
            {
                Log.Debug("奖励 ad did close.");

                Rewarded_Destroyed();
            });
            rewarded.RewardedVideoAdActivityDestroyed = (() => { Log.Debug("Game should resume.奖励 activity destroyed without being closed first."); });
            rewarded.RewardedVideoAdDidSucceed = (() => { Debug.Log("奖励 video ad validated by server"); });
            rewarded.RewardedVideoAdDidFail = (() => { Debug.Log("奖励 video ad not validated, or no response from server"); });
            rewarded.RewardedVideoAdComplete = (() =>
            {
                Debug.Log("奖励 video ad Complete");
                // The reward is read from the dictionary when the video completes, so it uses the
                // callback most recently stored by Reward_Show rather than the one present when
                // the ad loaded.
                rewardDict[key]?.Invoke();
            });
            rewarded.LoadAd();

        }

        /// <summary>
        /// When an ad is ready, the given reward replaces the stored one and the ad is shown.
        /// Otherwise a load is started with that reward and a localized alert is shown, so the
        /// player must request again once the ad is loaded.
        /// </summary>
        public async void Reward_Show(Action rewards)
        {

            if (rewarded != null&& rewarded.IsValid()&&!isDisposedArr[2])
            {
                rewardDict[_remoteConfig.RewardedAd] = rewards;
                rewarded?.Show();
            }
            else
            {
                Rewared_Load(false,rewards);

                if (Game.GetMgr<LocalizeMgr>(out var loc))
                {
                    NativeToolkit.ShowAlert("Oy!", loc.GetByKey(26), null, "Ok");
                }    
            }
        }
    }
}

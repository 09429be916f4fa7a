/*
 * Wraps the IronSource SDK for interstitial, banner and rewarded ads. Two timer arrays drive all
 * the gating. Each shortCD slot (0 interstitial, 1 banner, 2 rewarded) is a request throttle that
 * must reach 5 s before a load is tried. Each longCD slot (0 interstitial, 1 banner) counts the
 * gap since an ad was last shown, and it advances at half speed during play. Update advances every
 * timer and then attempts the banner each frame. Other code reaches the interstitial and rewarded
 * calls through named delegate messages. Remote settings can override the banner and interstitial
 * gaps.
 */
using System;
using ETModel;
using UnityEngine;
using UnityEngine.Analytics;
using DG.Tweening;
using UniRx.Async;
using static ETModel.Game;
using UnityEngine.UI;
using ETModel.Common;
using Sirenix.OdinInspector;

namespace ETModel.Encore {
	public class SDK_IronSourceMgrComp : MonoMgr<SDK_IronSourceMgrComp> {
		public bool isRewardedReady = false;
		public SDK_IronS_Banner bannerAd;
		public SDK_IronS_Video videoAd;
		public SDK_IronS_Rewarded rewardedAd;

		public string userID = "YOUR_USER_ID";
		public string appkey = "YOUR_IRONSOURCE_APP_KEY";
		public string video = "video";
		public string rewardedvideo = "rewardedvideo";
		public string banner = "banner";
		protected override void Awake() {
			base.Awake();

			RemoteSettings.Updated += OnRemoteSettings;
			// A starting value of 100 lets every first load pass the 5 s throttle. longCD[0]
			// starts at 40, so the first interstitial needs 20 more long-seconds at the default
			// gap of 60.
			shortCD = new float[] { 100f, 100f, 100f };
			longCD = new float[] { 40f, 100f };
			delegateMgr.Sub<AllDelegate.GameEnd>(this, OnEndUI);

			// The string payload of these messages is ignored.
			delegateMgr.Sub<string>(this, x => {
				RemoveAds();
			}, "RemoveAds");
			delegateMgr.Sub<string>(this, x => {
				Interstital_Show();
			}, "Interstital_Show");

			delegateMgr.Sub<(string, Action)>(this, x => {
				Reward_Show(x.Item2);
			}, "Reward_Show");
			delegateMgr.Sub<(string, bool, Action)>(this, x => {
				Rewared_Load(x.Item2, x.Item3);
			}, "Rewared_Load");
		}

		private void OnApplicationPause(bool isPaused) {
			IronSource.Agent.onApplicationPause(isPaused);
		}

		private async void OnEndUI(AllDelegate.GameEnd obj) {
			if(obj.isToSettle) {
				// Setting the banner timer to 70% of the gap lets the banner return after the
				// remaining 30%. For example, a gap of 15 sets it to 10.5, leaving 4.5 s outside
				// play.
				longCD[1] = (this.bannerCD) * 0.7f;
				bannerAd.Hide(true);

			}
		}

		public void Banner_Load() {
			// The banner needs at least one level tried, current level 3 or higher, ads not
			// removed, the long gap elapsed and the 5 s request throttle clear.
			if(Game.SingletonMgrComp.levelTried < 1) {
				return;
			}
			if(Game.SingletonMgrComp.m_playerDt.currentLevel < 3) {
				return;
			}
			if(Game.SingletonMgrComp.m_playerDt.isRemoveAds) {
				return;
			}
			if(this.longCD[1] < (this.bannerCD)) {
				return;
			}
			if(this.shortCD[1] < 5) {
				return;
			}
			this.shortCD[1] = 0;
			// The banner is hidden before each show or load attempt.
			this.bannerAd.Hide(true);
			if(this.bannerAd.isReady) {
				this.longCD[1] = 0;
				this.bannerAd.Show();
				Log.Debug("unity-script: Banner_Load isReady true");
				return;
			}
			Log.Debug("unity-script: Banner_Load isReady false");
			this.bannerAd.Load();
		}

		public float[] shortCD;
		public float[] longCD;

		private async void Start() {

			IronSource.Agent.shouldTrackNetworkState(true);
			IronSource.Agent.validateIntegration();

			// Runs synchronously before the first Update, so the ad wrappers exist before
			// Banner_Load first runs.
			IronSource.Agent.init(this.appkey);
			this.bannerAd = new SDK_IronS_Banner();
			this.rewardedAd = new SDK_IronS_Rewarded();
			this.videoAd = new SDK_IronS_Video();
			// The first interstitial and banner loads wait ten frames after init.
			await UniTask.DelayFrame(10);
			Interstital_Load();
			IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM);

		}

		private void Update() {
			float modifier = Time.deltaTime;
			if (Game.SingletonMgrComp.IsInGaming) {
				modifier *= 0.5f;
			}
			// 短CD

			for(int i = 0; i < shortCD.Length; i++) {
				// Short timers always use real deltaTime. Only the long timers slow down during
				// play.
				shortCD[i] += Time.deltaTime;
			}
			// 长CD
			for(int i = 0; i < longCD.Length; i++) {
				longCD[i] += modifier;
			}
			Banner_Load();
		}



		protected override void OnDestroy() {
			base.OnDestroy();
		}

		int bannerCD = 15;
		private void OnRemoteSettings() {
			// Falls back to 16 and 60 when a key is missing. Before any update arrives, the fields
			// keep 15 and 60.
			bannerCD = RemoteSettings.GetInt("bannerCD", 16);
			interstitialCD = RemoteSettings.GetInt("interstitialCD", 60);
		}

		public void RemoveAds() {
			this.bannerAd.Hide(false);
		}

		int interstitialCD = 60;
		public void Interstital_Show() {
			if(Game.SingletonMgrComp.m_playerDt.isRemoveAds) {
				return;
			}
			if(Game.SingletonMgrComp.m_playerDt.currentLevel < 3) {
				return;
			}
			// The first interstitial needs either one level passed or three levels tried.
			if(Game.SingletonMgrComp.levelPassed < 1 && Game.SingletonMgrComp.levelTried < 3) {
				return;
			}
			if(this.longCD[0] < this.interstitialCD) {
				return;
			}
			if(this.videoAd.isReady) {
				this.longCD[0] = 0;
				this.videoAd.Show();
				Log.Debug("unity-script: Interstital_Show isReady true");
				return;
			}
			Log.Debug("unity-script: Interstital_Show isReady false");
			Interstital_Load();
		}

		public void Interstital_Load() {
			if(Game.SingletonMgrComp.m_playerDt.isRemoveAds) {
				return;
			}
			if(this.shortCD[0] < 5) {
				return;
			}

			this.shortCD[0] = 0;
			if(this.videoAd.isReady) {
				Log.Debug("unity-script: Interstital_Load isReady true");
				return;
			}
			Log.Debug("unity-script: Interstital_Load isReady false");
			this.videoAd.Load();
		}



		/// <summary>
		/// The callback is stored even when no ad is ready. A fallback load that is still throttled
		/// leaves it stored without loading.
		/// </summary>
		private void Reward_Show(Action reward) {
			this.rewards = reward;
			if(this.rewardedAd.isReady) {

				this.rewardedAd.Show();
				Log.Debug("unity-script: Reward_Show isReady true");
				return;
			}
			Log.Debug("unity-script: Reward_Show isReady false");
			Rewared_Load(false, reward);
		}
		private void Rewared_Load(bool autoShow, Action reward) {
			if(this.shortCD[2] < 5) {
				return;
			}
			this.shortCD[2] = 0;
			// Each call replaces rewards, so only the latest callback is kept.
			this.rewards = reward;
			if(this.rewardedAd.isReady) {
				Log.Debug("unity-script: Rewared_Load isReady true");
				return;
			}
			Log.Debug("unity-script: Rewared_Load isReady false");
			this.rewardedAd.Load();
		}

		public Action rewards;
	}
}

/*
 * Plays a collect sound and a medium haptic, throttled to at most once per 0.35 s. Each accepted
 * call raises a running counter that lifts the sound's pitch, and the counter resets when a new
 * game starts.
 */
using UnityEngine;
using ETModel.Encore;
using XLua;
using System.Linq;
using UniRx.Async;
using DG.Tweening;
using Cysharp.Text;
using ETModel.Common;

namespace ETModel.Encore {
	public class EncoreSub_CollectorFeedBack : EncoreSub {
		public static EncoreSub_CollectorFeedBack instance;

		public int counter = 0;
		public float timer;
		private void Update() {
			timer = Mathf.Max(0, timer - Time.deltaTime);
		}
		/// <summary>
		/// Replaces the base Awake, so registration with the main happens lazily through the
		/// encoreMain getter.
		/// </summary>
		protected void Awake() {
			instance = this;
		}
		void Start() {
			Game.delegateMgr.Sub<AllDelegate.GameStartNew>(this, OnNew);
		}
		private void OnNew(AllDelegate.GameStartNew obj) {
			timer = 0;
			counter = 0;
		}

		public void Play(int add) {
			// Calls made while the cooldown runs are dropped, and their add isn't counted.
			if(timer <= 0) {
				timer = 0.35f;
				counter += add;
				if(Game.GetMgr<EncoreAudioMgrComp>(out var audioMgr)) {
					// The pitch rises 0.1 per 15 counted units. For example, counter 30 gives 0.4
					// + 2 × 0.1 = 0.6.
					var pitch = 0.4f + counter / 15f * 0.1f;
					audioMgr.TryPlay("fx_oy3", true, pitch, 0.5f);
				} 
				SDK_VibrationMgrComp.Shake(SDK_VibrationMgrComp.EHapticTypes.MediumImpact);
			}
		}
	}
}

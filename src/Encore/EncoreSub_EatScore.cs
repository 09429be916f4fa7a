/*
 * Spawns floating score popups from pools, one unit above the ball's rigidbody. Regular popups
 * appear at most once per 0.2 s. Each "FeverIndex" message spawns a gold popup and restarts that
 * timer.
 */
using UnityEngine;
using ETModel.Encore;
using XLua;
using UniRx.Async;
using DG.Tweening;
using Cysharp.Text;
using ETModel.Common;

namespace ETModel.Encore {
	public class EncoreSub_EatScore : EncoreSub {
		public Pool pool;
		public Pool poolGold;

		float timer;
		void Start() {
			Game.delegateMgr.Sub<int>(this, OnFeverIndex, "FeverIndex");
		}
		private void OnFeverIndex(int obj) {
			// Resetting the timer delays the next regular popup by at least 0.2 s after a gold
			// one.
			timer = 0;
			poolGold.Rent().Show(rb.position + new Vector3(0, 1f, 0), poolGold);
		}

		void Update() {
			timer += Time.deltaTime;
		}
		public void Show() {
			if(timer > .2f) {
				timer = 0;
				pool.Rent().Show(rb.position + new Vector3(0, 1f, 0), pool);
			}
		}
		[System.Serializable]
		public class Pool : MyObjectPool<UI_EatScoreWorld> {
			public UI_EatScoreWorld prefab;
			public Transform parent;
			/// <summary>
			/// Pool instances are created from prefab under parent.
			/// </summary>
			protected override UI_EatScoreWorld CreateInstance() {
				return UnityEngine.Object.Instantiate(prefab, parent);
			}
		}
	}

}

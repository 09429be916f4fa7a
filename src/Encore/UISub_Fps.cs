/*
 * Measures frames per second once a second in an endless async loop started from Awake. Each
 * sample is added to a list capped near 600 entries and shown in a text label, with the player
 * level when player data exists. Every sixth sample fires the average of the newest five. On pause
 * or focus change, the average over all samples is saved to PlayerPrefs under "Fps" and the list
 * is cleared. The object is disabled when logging is off or in observation test mode.
 */
using System;
using System.Collections.Generic;
using UniRx.Async;
using ETModel;
using UnityEngine;
using UnityEngine.UI;


namespace ETModel.Encore {

	[ScrptsOrder(EScriptsOrder.Main,0)]
	public class UISub_Fps : UISub {
		[NonSerialized]
		public LinkedList<int> fpsList;
		public int averageFpsSinceStart {
			get {
				// Returns -1 until more than 30 samples exist; otherwise it returns the floored
				// mean of every stored sample.
				if (fpsList.Count > 30) {
					float sum = 0;
					foreach(var a in fpsList) {
						sum += a;
					}
					return Mathf.FloorToInt(sum/fpsList.Count);
				}
				return -1;
			}
		}
		/// <summary>
		/// Averages the newest count samples, walking back from the end of the list. Returns defaultV
		/// when there are not more than count samples.
		/// </summary>
		public int lastFps(int count,int defaultV = 40) {
			if (fpsList.Count > count) {
				float sum = 0;
				var item = fpsList.Last;
				// count is below fpsList.Count here, so walking back count nodes never runs past
				// the first node; samples ending 60, 58, 62, 59, 61 with count 5 give 300/5 = 60.
				for (int _i =count;_i>0;_i--) {
					sum += item.Value;
					item = item.Previous;
				}
				return Mathf.FloorToInt(sum / count);
			}
			return defaultV;
		}
		public static UISub_Fps instance;
		public Text text;
		private float timeDelta;
		private float frameDelta;
		public int fps;
		private int setFPsCounter;
		protected override void Awake() {
			base.Awake();
			fpsList = new LinkedList<int>();
			instance = this;
			UpdateCounter();
			if (!Log.useLog) {
				gameObject.SetActive(false);
			}
		}

		private void Start() {
			Game.delegateMgr.Sub<AllDelegate.GamePauseOrFocus>(this, OnQuit);
			if (LevelTestHelper.instance.isObs) {
				gameObject.SetActive(false);
			}
		}
		private void OnQuit(AllDelegate.GamePauseOrFocus obj) {
			// Uses the same 30-sample threshold as averageFpsSinceStart, so the -1 fallback is
			// never saved.
			if (fpsList.Count > 30) {
				PlayerPrefs.SetInt("Fps", averageFpsSinceStart);
				fpsList.Clear();
				PlayerPrefs.Save();
			}
		}

		async void UpdateCounter() {
			while (true) {
				var fcount = Time.frameCount;
				var t = Time.realtimeSinceStartup;
				await UniTask.Delay(1000);

				timeDelta = Time.realtimeSinceStartup - t;
				frameDelta = Time.frameCount - fcount;

				// Divides by the measured real time rather than assuming exactly one second: 59
				// frames over 1.02 s gives floor(57.84) = 57.
				fps = Mathf.FloorToInt(frameDelta / timeDelta);

				// The front is trimmed only once the list exceeds 600 entries, so after the add it
				// holds at most 601.
				if (fpsList.Count > 600) {
					fpsList.RemoveFirst();
				}
				fpsList.AddLast(fps);
				if (Game.SingletonMgrComp && Game.SingletonMgrComp.m_playerDt != null) {
					text.text = $" {fps}\n l-{Game.SingletonMgrComp.m_playerDt.showLevel}";
				} else {
					text.text = $" {fps}";
				}
				setFPsCounter++;
				// The counter runs 1 to 6 and fires on 6. lastFps returns -1 until more than five
				// samples exist, and the positive check then skips the event.
				if (setFPsCounter > 5) {
					setFPsCounter = 0;
					var recentAverage = lastFps(5,-1);
					if (recentAverage > 0) {
						Game.delegateMgr?.Fire((this, recentAverage));
					}
				}
			}
		}
	}
}

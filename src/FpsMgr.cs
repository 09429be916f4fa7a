/*
 * Samples the frame rate once per real-time second and keeps a rolling history that averages are
 * read from. Every sixth sample it publishes the recent average through DelegateMgr as a (FpsMgr,
 * int) event. On quit it stores the overall average in PlayerPrefs.
 */
using System.Collections.Generic;
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UniRx.Async;

namespace ETModel
{
    [ScrptsOrder(EScriptsOrder.Main)]
    public class FpsMgr : MonoMgr<FpsMgr>
    {
        float timeDelta;
		float frameDelta;
		int setFPsCounter;
		public int fps;

		[NonSerialized]
		public LinkedList<int> fpsList;




		protected override void Awake() {
			base.Awake();
			fpsList = new LinkedList<int>();
			UpdateCounter();
			if (!Log.useLog) gameObject.SetActive(false);
		}
		/// <summary>
		/// 程序结束时会
		/// </summary>
		private void OnApplicationQuit() {
			if (fpsList.Count > 30) {
				PlayerPrefs.SetInt("Fps", averageFpsSinceStart);
				fpsList.Clear();
				PlayerPrefs.Save();
			}
		}
		public int averageFpsSinceStart {
			get {
				if (fpsList.Count > 30) {
					float sum = 0;
					foreach (int item in fpsList) {
						sum += item;
					}
					return Mathf.FloorToInt(sum / fpsList.Count);
				}
				return -1;
			}
		}
		public int lastFps(int count,int defaultV = 40) {
			// Requires strictly more than count samples; with exactly count it returns defaultV.
			if (fpsList.Count > count) {
				float sum = 0;
				var n = fpsList.Last;
				int remaining = count;
				while (remaining-- > 0) {
					sum += n.Value;
					n = n.Previous;
				}
				return Mathf.FloorToInt(sum / count);
			}
			return defaultV;
		}
		private async void UpdateCounter() {
			// Sampling ends once this manager is destroyed.
			while (this) {
				var startFrame = UnityEngine.Time.frameCount;
				var startTime = Time.realtimeSinceStartup;
				await UniTask.Delay(1000, true);

				timeDelta = Time.realtimeSinceStartup - startTime;
				frameDelta = UnityEngine.Time.frameCount - startFrame;
				// Example: 58 frames over 1.02 real seconds gives 56.86, floored to 56.
				fps = Mathf.FloorToInt(frameDelta / timeDelta);
				// Trimmed before adding, so the history holds at most 601 samples, about ten
				// minutes.
				if (fpsList.Count > 60 * 10) fpsList.RemoveFirst();
				fpsList.AddLast(fps);

				setFPsCounter++;
				// The counter resets after reaching 6, so an event goes out every sixth sample
				// once more than five samples exist.
				if (setFPsCounter > 5) {
					setFPsCounter = 0;
					int recentFps = lastFps(5,-1);
					if (recentFps > 0) {
						var del = Game.GetMgr<DelegateMgr>();
						if (del!= null) {
							_ = del.FireAsync((this, recentFps));
						}
					}
				}
			}
		}
	} 
}

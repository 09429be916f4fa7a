/*
 * Decides when to show the native rate-this-app dialog and remembers the player's answer. The
 * answer and the next target level are loaded unencoded through SaverMgr in Awake and saved
 * whenever the game pauses. A won end screen past level 2 triggers the checks. After the first
 * prompt, the dialog appears only when the current level reaches targetLevel and at least two
 * levels have been passed. The dialog text comes from localization keys.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using TMPro;
using Coffee.UIEffects;
using Coffee.UIExtensions;
using UnityEngine.UI;
using UnityEngine.Networking;
using ETModel;
using ETModel.Encore;

using UniRx.Async;
using ETModel.Common;
using Sirenix.OdinInspector;
using static ETModel.Game;
using MoreMountains.NiceVibrations;

namespace ETModel.Encore {
	public class SDK_RateMyAppMgrComp : MonoMgr<SDK_RateMyAppMgrComp> {
		public Date dt;
		protected override void Awake() {
			base.Awake();

			if(ETModel.Game.GetMgr(out SaverMgr saver)) {
				dt = saver.Load<Date>(null, useDecoding: false);
			}

			delegateMgr.Sub<AllDelegate.GamePauseOrFocus>(this, OnQuit);

			delegateMgr.Sub<AllDelegate.GameEndUIPop>(this, OnEnd);
		}

		private void OnEnd(AllDelegate.GameEndUIPop obj) {
			if(obj.currentLevel > 2 && obj.isWin) {
				TryRateMyApp(obj);
			}
		}

		private void OnQuit(AllDelegate.GamePauseOrFocus obj) {
			if(obj.isPause) {
				if(ETModel.Game.GetMgr(out SaverMgr saver)) {
					saver.Save<Date>(dt, null, useEncoding: false);
				}
			}
		}

		[Serializable]
		public class Date {
			public int rated = -1; //-1:首次完成4级跳出 0:不评价 1:选择稍后评价 2:评价过了
			public int targetLevel = 4; //target 通用

			public Date() {
			}
		}

		public async void TryRateMyApp(AllDelegate.GameEndUIPop obj) {
			// Answers 0 and 2 end prompting for good.
			if(dt.rated == 0 || dt.rated == 2) {
				return;
			}
			//首次
			if(dt.rated == -1 && obj.currentLevel < dt.targetLevel) {
				return;
			}
			if(Game.SingletonMgrComp.levelPassed < 2) {
				return;
			}
			//稍后评价
			if(dt.rated == 1 && obj.currentLevel < dt.targetLevel) {
				return;
			}

			if(ETModel.Game.GetMgr(out LocalizeMgr localizeMgr)) {
				string title = localizeMgr.GetByKey(17);
				string des = localizeMgr.GetByKey(18);
				string yes = localizeMgr.GetByKey(19);
				string noToRate = localizeMgr.GetByKey(20);
				string noOnFeedback = localizeMgr.GetByKey(21);
				string iosid = "YOUR_IOS_APP_ID";
				// AppRated receives the player's answer as a string.
				NativeToolkit.RateApp(title, des, yes, noOnFeedback, noToRate, iosid, AppRated);
			}
		}

		private async void AppRated(string answer) {
			if(ETModel.Game.GetMgr(out SDK_FaceBookComponent sdk)) {
				// The event is logged before the answer is handled, so unrecognized answers are
				// logged too.
				sdk.LogAppEvent("fb_mobile_click_rat_my_app", null, ("fb_rate_my_app_type", answer));
			}
			switch(answer) {
				case "0":
					dt.rated = 0;
					break;
				case "1":
					dt.rated = 1;
					if(ETModel.Game.GetMgr(out SaverMgr saver)) {
						// The prompt is pushed four levels past the current one. For example,
						// choosing later at level 7 sets the target to 11. Only this answer saves
						// right away, and the others persist on the next pause.
						dt.targetLevel = Game.SingletonMgrComp.m_playerDt.currentLevel + 4;
						saver.Save<Date>(dt, null, useEncoding: false);
					}
					break;
				case "2":
					dt.rated = 2;
					// Waits 30 frames before the follow-up alert.
					await UniTask.DelayFrame(30);
					if(ETModel.Game.GetMgr(out LocalizeMgr localizeMgr)) {
						string titleFeedback = localizeMgr.GetByKey(27);
						NativeToolkit.ShowAlert("Oy!", titleFeedback, null, "Ok");
					}
					break;
				default:
					break;
			}
		}


	}
}

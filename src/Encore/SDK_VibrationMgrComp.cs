/*
 * Plays device haptics through NiceVibrations, with a global 0.25 s cooldown.
 */
using Coffee.UIEffects;
using DG.Tweening;
using Pathfinding;
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using TMPro;
using Coffee.UIEffects;
using Coffee.UIExtensions;
using UnityEngine.UI;
using UnityEngine.Networking;
using ETModel;


using UniRx.Async;
using ETModel.Common;
using Sirenix.OdinInspector;
using ETModel.Encore;
using System.Threading;
using static ETModel.Game;
using MoreMountains.NiceVibrations;

namespace ETModel.Encore {
	public class SDK_VibrationMgrComp : MonoMgr<SDK_VibrationMgrComp> {
		public enum EHapticTypes {
			Selection,
			Success,
			Warning,
			Failure,
			LightImpact,
			MediumImpact,
			HeavyImpact,
		}
		public static float Timer = 0; // 计时cd
		public const float cd = 0.25f;
		public static void Shake(EHapticTypes hapticTypes) {
			// Haptics are skipped when UISub_Fps reports lastFps(5, 40) below 30.
			if(UISub_Fps.instance.lastFps(5, 40) < 30) {
				return;
			}
			// Timer only advances while this manager's Update runs. Without an instance it stays
			// at 0, and Shake never fires.
			if(Game.SingletonMgrComp.m_playerDt.isShakeOn2 && Timer > cd) {
				Timer = 0;
				// The cast maps by numeric value, so the order of EHapticTypes must match
				// HapticTypes.
				MMVibrationManager.Haptic((HapticTypes)hapticTypes);
			}
		}
		void Update() {
			Timer += Time.deltaTime;
		}
	}
}

/*
 * Coin counter panel. On showing, it reads the current coin count from PlayerMoneyMgrComp, and
 * each "UI_AddMoney" event overwrites the label with the value it carries. NewWorldImageAnimation
 * converts a world position and the target's position into local points on the Pop-layer canvas.
 * It then rents a pooled coin image and animates it between those points.
 */
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ETModel.Encore {

	public class UISub_Money :UISub {
		public UI_MoneyImage prefab;
		public ImgPool pool;
		[System.Serializable]
		public class ImgPool : MyObjectPool<UI_MoneyImage> {
			public  UI_MoneyImage prefab;
			public  GameObject parent;
			public ImgPool(UI_MoneyImage prefab,GameObject parent) {
				this.prefab = prefab;
				this.parent = parent;
			}
			protected override UI_MoneyImage CreateInstance() {
				return UnityEngine.GameObject.Instantiate(prefab, parent.transform);
			}
		}
		public RectTransform pParent;
		public Canvas can;
		public Camera cam;
		public RectTransform target;
		public Text amountLabel;
		private Coroutine co;
		int targetScore;
		int currentScore;
		int score;

		protected override void Awake() {
			base.Awake();
			cam = Camera.main;
		}
		void Start() {
			can = Game.uiMgr.layersList[(int)EWindowLayer.Pop].GetComponent<Canvas>();
			Game.delegateMgr.Sub<int>(this, OnAdd, "UI_AddMoney");
		}

		public void NewWorldImageAnimation(Vector3 worldpos) {
			// target.position is treated as a screen point and converted into the Pop canvas's
			// local coordinates.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(can.transform as RectTransform, target.position, can.worldCamera, out var targetPos);
			Log.Test($"{target.position} :  : {targetPos}");
			var screenPos = RectTransformUtility.WorldToScreenPoint(cam, worldpos);
			// The animation starts only when the screen point projects onto the canvas rectangle's
			// plane.
			if (RectTransformUtility.ScreenPointToLocalPointInRectangle(can.transform as RectTransform, screenPos, can.worldCamera, out var startPos)) {
				pool.Rent().DoAnimation(startPos, targetPos, pool);
			}
		}

		public override void OnShowing() {
			base.OnShowing();
			targetScore = Game.GetMgr<PlayerMoneyMgrComp>().moneyDict[Money.EType.Coin].curCount;
			amountLabel.text = $"{targetScore}";
		}
		
		/// <summary>
		/// i is used as the new total, not as an amount to add.
		/// </summary>
		public void OnAdd(int i) {
			targetScore = i;
			
			amountLabel.text = $"{targetScore}";
		}

		IEnumerator ScoreCounter(float duration) {
			float timer = 0;
			while (timer < duration) {
				timer += Time.deltaTime;
				var ratio = timer / duration;
				// Mathf.Lerp clamps the ratio to 1, so an overshooting timer still ends on
				// targetScore; from 100 to 200, halfway shows 150.
				score = (Mathf.FloorToInt(Mathf.Lerp(currentScore, targetScore, ratio)));
				amountLabel.text = $"{score}";
				yield return 0;
			}
		}
	}
}

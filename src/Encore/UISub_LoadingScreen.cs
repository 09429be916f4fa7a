/*
 * Loading overlay that fades a canvas group in and out and shows a fresh set of distinct random
 * emoji sprites each time it appears. Update scrolls a separate emoji strip. The overlay opens and
 * closes on the start and stop flags of Level_LoseGenerate. It also closes on the main-menu static
 * event, which is unsubscribed in OnDestroy.
 */
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ETModel.Encore
{
	public class UISub_LoadingScreen : UISub {
		[SerializeField]
		private CanvasGroup group;
		public Text loadingText;
		public float counter;
		public int dotCount;
		public Image img;
		public Image[] imgArr;
		public Transform g;
		public Sprite[] emojisAll;
		private StringBuilder builder;
		private Tween _t;
		bool shouldWork = true;
		protected override void Awake() {
			base.Awake();
			group.alpha = 1;
			builder = new StringBuilder();
			// Asks for one more index than imgArr holds so that the last distinct index goes to
			// the single img. emojisAll must hold at least imgArr.Length + 1 sprites, or RandomNum
			// never finishes.
			var arr = RandomNum(imgArr.Length + 1,0,emojisAll.Length);
			builder.Clear();
			builder.Append(" rnd : ");
			for (int k = 0; k < arr.Count; k++) {
				builder.Append($"{arr[k]} -");
			}
			Log.Test(builder);
			builder.Clear();
			for (int i = 0; i < imgArr.Length; i++) {
				imgArr[i].sprite = emojisAll[arr[i]];
			}
			img.sprite = emojisAll[arr[arr.Count - 1]];
		}
		protected override void OnDestroy() {
			AllDelegate.OnGameManu -= OnMainMenu;
			base.OnDestroy();
		}
		
		public void Start() {
			AllDelegate.OnGameManu += OnMainMenu;
			loadingText.text = "Loading";
			shiftCount = 5;
			timer = 1f;
			Game.delegateMgr.Sub<AllDelegate.Level_LoseGenerate>(this,OnEvent);
		}

		private void OnMainMenu() {
			Game.uiMgr.Close(main.UIType);
		}

		public override void OnShowing() {
			base.OnShowing();
			var arr = RandomNum(imgArr.Length + 1,0,emojisAll.Length);
			builder.Clear();
			builder.Append(" rnd : ");
			for (int k = 0; k < arr.Count; k++) {
				builder.Append($"{arr[k]} -");
			}
			Log.Test(builder);
			builder.Clear();
			for (int i = 0; i < imgArr.Length; i++) {
				imgArr[i].sprite = emojisAll[arr[i]];
			}
			img.sprite = emojisAll[arr[arr.Count - 1]];
			shouldWork = true;
			// Killing the running tween first keeps a pending fade-out from overriding this
			// fade-in and its completion from clearing shouldWork.
			_t?.Kill();
			_t = group.DOFade(1, 0.1f);
		}

		public override void OnClosing() {
			base.OnClosing();
			_t?.Kill();
			// The alpha jumps to 0.5 and then fades to 0 over one second; shouldWork is cleared
			// only if that fade completes.
			_t = group.DOFade(0, 1).OnComplete(()=>shouldWork = false);
			group.alpha = 0.5f;
		}

		void OnEvent(AllDelegate.Level_LoseGenerate obj) {
			if (obj.isStart) {
				Game.uiMgr.Show(main.UIType);
			}else {
				Game.uiMgr.Close(main.UIType);
			}
		}

		/// <summary>
		/// 生成不重复随机数
		/// </summary>
		/// <returns></returns>
		List<int> RandomNum(int wantNum, int min, int max) {
			HashSet<int> randomSet = new HashSet<int>();
			List<int> list = new List<int>();
			// The integer Random.Range excludes max, so values come from [min, max) in first-drawn
			// order. The loop runs until wantNum distinct values are found, so wantNum must not
			// exceed max - min.
			while (randomSet.Count < wantNum) {
				int n = Random.Range(min, max);
				if (randomSet.Add(n)) {
					list.Add(n);
				}
			}
			return list;
		}

		int shiftCount;
		float timer = 1f;
		public List<Image> imgs;
		void Update() {
			timer += Time.deltaTime;
			// Every 0.05 s, sprites shift one slot along imgs[0..4], so imgs needs at least five
			// entries. After every fifth shift, slot 0 gets a new random sprite and the timer
			// restarts at -0.2, adding a 0.2 s pause. Slot 0 keeps its sprite between
			// replacements, so each new sprite repeats down the strip.
			if (timer > 0.05f ) {
				shiftCount++;
				timer = 0;
				imgs[4].sprite = imgs[3].sprite;
				imgs[3].sprite = imgs[2].sprite;
				imgs[2].sprite = imgs[1].sprite;
				imgs[1].sprite = imgs[0].sprite;
				var rInd = Random.Range(0, emojisAll.Length);
				if (shiftCount > 4) {
					timer = -0.2f;
					shiftCount = 0;
					imgs[0].sprite = emojisAll[rInd];
				}
			}
		}
	}
}

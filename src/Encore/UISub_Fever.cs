/*
 * Drives a fever meter that switches between two views: a row of images marking progress toward
 * fever, and a fill slider shown while fever runs. Events subscribed in Start drive everything.
 * Game start and revive show the panel, and game end, main menu and entry close it. "Fever" swaps
 * to the slider, "FeverRatio" sets its fill, and "FeverEnd" swaps back and resets the images only
 * while a game is still in progress.
 */
using UnityEngine;
using UnityEngine.UI;
namespace ETModel.Encore {
	public class UISub_Fever : UISub {
		public Image slider;
		public RectTransform sliderGroup;
		public Image[] img;
		public RectTransform imgGroup;
		public Sprite[] imgSprite;

		void Start() {
			Game.delegateMgr.Sub<int>(this, OnFeverIndex, "FeverIndex");
			Game.delegateMgr.Sub<float>(this, OnFeverRatio, "FeverRatio");
			Game.delegateMgr.SubAcion(this, OnFeverEnd, "FeverEnd");
			Game.delegateMgr.Sub<EncoreSub_Fever>(this, OnFever, "Fever");
			Game.delegateMgr.Sub<AllDelegate.GameEnd>(this, OnGameEnd);
			Game.delegateMgr.Sub<AllDelegate.GameMainMenu>(this, _ => { Hide(); });
			Game.delegateMgr.Sub<AllDelegate.GameStartNew>(this, OnGameStartNew);
			Game.delegateMgr.Sub<AllDelegate.GameEntry>(this, _ => { Hide(); });
			Game.delegateMgr.Sub<AllDelegate.GameStartRevive>(this, OnGameStartRevive);
		}
		private void OnGameStartRevive(AllDelegate.GameStartRevive obj) {
			// In observation test mode the panel stays hidden unless fever display is also enabled
			// for that mode.
			if (LevelTestHelper.instance.isObs && !LevelTestHelper.instance.isObsShowFever) {
				return;
			}
			Game.uiMgr.Show(main.UIType);
		}

		void OnGameStartNew(AllDelegate.GameStartNew obj) {
			if (LevelTestHelper.instance.isObs && !LevelTestHelper.instance.isObsShowFever) {
				return;
			}
			imgGroup.gameObject.SetActive(true);
			sliderGroup.gameObject.SetActive(false);
			// Index 0 gives every image the second sprite, so a new game starts with no progress
			// marked.
			OnFeverIndex(0);
			Game.uiMgr.Show(main.UIType);
		}

		void Hide() {
			Game.uiMgr.Close(main.UIType);
		}

		void OnGameEnd(AllDelegate.GameEnd obj) {
			Game.uiMgr.Close(main.UIType);
		}

		void OnFever(EncoreSub_Fever obj) {
			imgGroup.gameObject.SetActive(false);
			sliderGroup.gameObject.SetActive(true);
		}

		void OnFeverEnd() {
			if (Game.GameProcessMgrComp.IsInGaming) {
				imgGroup.gameObject.SetActive(true);
				sliderGroup.gameObject.SetActive(false);
				OnFeverIndex(0);
			}
		}

		void OnFeverRatio(float obj) {
			// A ratio of zero or below hides the fill image rather than drawing an empty bar.
			if (obj > 0) {
				slider.gameObject.SetActive(true);
				slider.fillAmount = obj;
			} else {
				slider.gameObject.SetActive(false);
			}
		}

		void OnFeverIndex(int obj) {
			Log.Test(obj);
			// Images with an index below obj get the first sprite and the rest get the second;
			// with four images and obj 2, images 0 and 1 are marked. imgSprite needs at least two
			// entries.
			for (int k = 0; k < img.Length; k++) {
				if (k < obj) {
					img[k].sprite = imgSprite[0];
				} else {
					img[k].sprite = imgSprite[1];
				}
			}
		}
	}
}

/*
 * Fills the text fields of the level progress display. ShowPercent writes a value such as 42 as
 * "42%". ShowTargetScore fills the target-score and level texts from the localized format strings
 * with keys 16 and 13 and hides rndText; it does nothing when no LocalizeMgr is available. Start
 * gives the child mesh ColorSet.instance.start as its shared material.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ETModel.Encore
{
    public class UI_Percent : NeeMono
    {
        public Text percentText;
        public Text targerScore;
        public Text levelText;
        public Text rndText;
        public MeshRenderer meshR;

        void Start()
        {
            meshR = meshR ?? this.GetComponentInChildren<MeshRenderer>();
            if (meshR)
            {
                meshR.sharedMaterial = ColorSet.instance.start;
            }
        }

        public void ShowPercent(int percent)
        {
            percentText.text = string.Format("{0}%", percent);
        }

        public async void ShowTargetScore(bool isRnd, int score, int level)
        {
            if (Game.GetMgr<LocalizeMgr>(out var loc))
            {
                this.targerScore.text = string.Format(loc.GetByKey(16u), $"0/{score}");
                this.rndText.gameObject.SetActive(false);
                this.levelText.text = string.Format(loc.GetByKey(13u), level);
            }
        }
    }
}

/*
 * Score panel for a run: it shows on new games and revives, closes when the end-of-game popup
 * event arrives, and animates three sliders with DOTween. SetValue drives two bar sliders.
 * ShowValue compares the stored value against a required amount, sets the win flag on
 * GameProcessMgrComp and tweens the main slider toward their ratio. Each slider keeps its own
 * tween handle, which is killed before a new tween starts.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ETModel.Encore
{
    public class UISub_InGameScorePanel : UISub
    {
        public static UISub_InGameScorePanel instance;
        public Slider slider1;
        public Slider slider2;
        public Slider slider;

        private int need, value;
        private bool isToSett;
        
        private float target;
        
        private int targetScore;
        private int currentScore;
        private int score;
        private Tween t;
        private Tween t1;
        private Tween t2;
        private bool showedThisFrame;

        private Image fillImg;
        private bool isReceve = true;

        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }

        void Start()
        {
            Game.delegateMgr.Sub<AllDelegate.GameEndUIPop>(this, OnPop);
            Game.delegateMgr.Sub<AllDelegate.GameStartNew>(this, OnNew);
            Game.delegateMgr.Sub<AllDelegate.GameStartRevive>(this, OnRevive);
        }
        
        void OnRevive(AllDelegate.GameStartRevive obj)
        {
            Game.uiMgr.Show(main.UIType);
        }

        void OnEnd(AllDelegate.GameEnd obj)
        {
            isToSett = obj.isToSettle;
        }

        void OnNew(AllDelegate.GameStartNew obj)
        {
            // A new game clears the flags and empties both bars; the second bar stays hidden until
            // SetValue gives it more than 0.01.
            isReceve = true;
            isToSett = false;
            
            slider1.value = 0;
            slider2.value = 0;
            slider2.gameObject.SetActive(false);
            Game.uiMgr.Show(main.UIType);
        }

        void OnPop(AllDelegate.GameEndUIPop obj)
        {
            Game.uiMgr.Close(main.UIType);
        }

        public void SetValue(float v1, float v2)
        {
            // Killing the previous tween lets a quick new call retarget the bar instead of two
            // tweens writing the same slider.
            t1?.Kill();
            t1 = slider1.DOValue(v1, 0.25f);

            // Values at or below 0.01 hide the second bar and set it to 0 directly, without
            // animation.
            if (v2 <= 0.01f)
            {
                slider2.gameObject.SetActive(false);
                t2?.Kill();
                slider2.value = 0;
                return;
            }
            else
            {
                slider2.gameObject.SetActive(true);
                t2?.Kill();
                t2 = slider2.DOValue(v2, 0.25f);
            }
        }

        public void ShowValue(int newNeed = -1)
        {
            // A zero, negative or default argument keeps the previous requirement.
            if (newNeed > 0) need = newNeed;

            if (value >= need)
            {
                Game.GameProcessMgrComp.isToWin = true;
            }
            else
            {
                Game.GameProcessMgrComp.isToWin = false;
            }

            // The win flag is set even when no main slider is assigned; only the animation is
            // skipped.
            if (!slider) return;
            
            targetScore = value;
            currentScore = score;
            
            // Fill ratio: for example, value 30 and need 40 give 0.75, and values above need clamp
            // to a full bar.
            target = Mathf.Clamp01((float) value / need);
            
            t?.Kill();
            t = slider.DOValue(target, 0.3f).SetEase(Ease.InOutFlash);
        }
    }
}

/*
 * Keeps a score bar that accumulates points and animates toward value / need. AddValue adds points
 * while receiving is on, and ShowValue optionally sets a new need and tweens the slider. The game
 * messages subscribed in Start control the end. GameEnd records whether the run goes to
 * settlement. GameEndUIPop then destroys the bar on a win, or freezes and counts it up on a loss.
 * GameStartNew reactivates the bar and resumes receiving.
 */
using System.Collections;
using ETModel.Common;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace ETModel.Encore
{
    public class UI_ScoreSlider : NeeMono
    {
        public Slider slider;
        public Text scoreText;
        int need;
        int value;
        public static UI_ScoreSlider instance;
        bool isToSett = false;
        float target;
        int targetScore;
        int currentScore;
        int score;

        Tween t;
        Coroutine co;
        bool showedThisFrame;
        Image fillImg;
        private bool isReceve = true;

        protected void Awake()
        {
            instance = this;
        }

        void Start()
        {
            Game.delegateMgr.Sub<AllDelegate.GameEndUIPop>(this, OnPop);
            Game.delegateMgr.Sub<AllDelegate.GameEnd>(this, OnEnd);
            Game.delegateMgr.Sub<AllDelegate.GameStartNew>(this, OnNew);
            fillImg = slider.fillRect.GetComponent<Image>();
        }

        private void OnEnd(AllDelegate.GameEnd obj)
        {
            this.isToSett = obj.isToSettle;
        }

        void OnNew(AllDelegate.GameStartNew obj)
        {
            isReceve = true;
            isToSett = false;
            this.gameObject.SetActive(true);
        }

        private void OnPop(AllDelegate.GameEndUIPop obj)
        {
            if (!this.gameObject.activeInHierarchy) return;
            if (!isToSett) return;
            if (obj.isWin)
            {
                Destroy(this.gameObject);
                return;
            }
            isReceve = false;
            // On a loss, the value is held below need: a need of 50 and a value of 60 become 49,
            // with a slider target of 0.98, and the text counts up from the last shown score to
            // 49.
            value = Mathf.Clamp(value, 0, need-1);
            targetScore = value;
            currentScore = score;
            target = Mathf.Clamp01((float) value / need);
            t?.Kill();
            
            t = this.slider.DOValue(target, 0.3f).SetEase(Ease.InOutFlash);

            if (co != null) StopCoroutine(co);
            co = StartCoroutine(ScoreCounter(0.3f));
        }

        IEnumerator ScoreCounter(float duration)
        {
            var timer = 0f;
            while (timer < duration)
            {
                timer += Time.deltaTime;
                var t = timer / duration;
                // Lerp clamps t, so the last pass, where timer has passed duration, writes exactly
                // targetScore. Because of FloorToInt, a count from 10 to 49 at t 0.5 shows 29.
                score = Mathf.FloorToInt(Mathf.Lerp(currentScore, targetScore, t));
                scoreText.text = $"{score}/{need}";
                yield return 0;
            }
        }

        public void AddValue(int addvalue)
        {
            if (!isReceve) return;
            // Negative amounts add nothing, so the value never decreases here.
            value += Mathf.Max(0, addvalue);
        }

        public void ShowValue(int newNeed = -1)
        {
            if (newNeed > 0) need = newNeed;

            // As UISub_InGameScorePanel.ShowValue shows its bar: the value so far against the need.
            targetScore = value;
            currentScore = score;
            target = Mathf.Clamp01((float) value / need);
            t?.Kill();
            t = this.slider.DOValue(target, 0.3f).SetEase(Ease.InOutFlash);
        }
    }
}

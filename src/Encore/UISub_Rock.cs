/*
 * Coin counter overlay. It shows the coin total and animates it toward a target over one second in
 * a coroutine. It also flies pooled rock visuals from a world point toward the counter. OnShowing
 * and AfterUnlocked read the coin count from PlayerMoneyMgrComp and restart the count, while OnAdd
 * sets the value at once. currentScore is the start of a count, targetScore is its end, score is
 * the value last shown, and co is the running count, or null when no count is running.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;
using Cinemachine;
using DG.Tweening;
using Shapes;
using UniRx.Async;
using UniRx;
using ETModel.Common;
using UnityEngine;
using ETModel.Encore;
#pragma warning disable CS0649

namespace ETModel.Encore
{
    public class UISub_Rock : UISub
    {
        /// <summary>
        /// Pool of rock visuals, created under the object named PoolParent unless parent is already
        /// set.
        /// </summary>
        [Serializable]
        public class RockPool : MyObjectPool<UI_Rock>
        {
            public UI_Rock prefab;
            public GameObject parent;

            protected override UI_Rock CreateInstance()
            {
                // The lookup runs only while parent is unset or destroyed, and the result is kept
                // for later instances.
                parent = parent ? parent : GameObject.Find("PoolParent");
                return Instantiate(prefab, parent.transform);
            }
        }

#pragma warning disable CS0649

        public RockPool pool;

        public Canvas can;

        public Camera cam;

        public RectTransform target;

        public Text amountLabel;

        private Coroutine co;

        private int targetScore;

        private int currentScore;

        private int score;

        protected override void Awake()
        {
            base.Awake();
            cam = Camera.main;
        }

        void Start()
        {
            currentScore = 0;
            // The Pop layer's canvas and camera are used to convert the counter's position in
            // NewWorldImageAnimation.
            can = Game.uiMgr.layersList[(int)EWindowLayer.Pop].GetComponent<Canvas>();
            Game.delegateMgr.Sub<int>(this, OnAdd, "UI_AddMoney");
            Game.delegateMgr.SubAcion(this, AfterUnlocked, "AfterSkinMgrunlcoked");
        }

        public void AfterUnlocked()
        {
            targetScore = Game.GetMgr<PlayerMoneyMgrComp>().moneyDict[Money.EType.Coin].curCount;
            // The label shows score, the last value drawn, so the display does not jump back
            // before the new count starts.
            amountLabel.text = string.Format("{0}", score);
            if (co != null)
            {
                StopCoroutine(co);
                // A count stopped while running never reaches its end, so the next one starts from
                // what it showed.
                currentScore = score;
            }
            co = StartCoroutine(ScoreCounter(1));
        }

        public void NewWorldImageAnimation(Vector3 worldpos)
        {
            Vector3 targetPoint;
            // The destination is a world point on the canvas plane at the counter's position. If
            // EndPointVFX has an instance, its goldtarget replaces it.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(can.transform as RectTransform, target.position, can.worldCamera, out targetPoint);

            var ep = EndPointVFX.instance;
            if(ep)
            {
                targetPoint = ep.goldtarget.position;
            }

            var rock = pool.Rent();
            rock.OnBefore();
            rock.SetMat(ColorSet.instance.gold);
            // The animation runs unawaited, and the pool is handed to it together with the rock.
            rock.DoAnimation(worldpos, targetPoint, pool).Forget();
        }

        public override void OnShowing()
        {
            base.OnShowing();

            targetScore = Game.GetMgr<PlayerMoneyMgrComp>().moneyDict[Money.EType.Coin].curCount;
            // When an unfinished count is stopped here, currentScore is not updated, so the new
            // count starts from the old start value.
            amountLabel.text = string.Format("{0}", currentScore);
            if (co != null)
            {
                StopCoroutine(co);
            }
            co = StartCoroutine(ScoreCounter(1));
        }

        public void OnAdd(int i)
        {
            // This sets both ends to i. A count already running keeps reading them each frame and
            // so shows i until it ends.
            targetScore = i;
            currentScore = targetScore;
            amountLabel.text = string.Format("{0}", currentScore);
        }

        /// <summary>
        /// Each frame it lerps from currentScore to targetScore by elapsed time over duration and
        /// floors the result. For 100 to 200, at 0.5 s it shows 150. Mathf.Lerp clamps progress, so
        /// an overshooting last frame still shows 200.
        /// </summary>
        private IEnumerator ScoreCounter(float duration)
        {
            float timer = 0;
            while (timer < duration)
            {
                timer += Time.deltaTime;
                float progress = timer / duration;
                score = Mathf.FloorToInt(Mathf.Lerp(currentScore, targetScore, progress));
                amountLabel.text = string.Format("{0}", score);
                yield return 0;
            }
            currentScore = score;
            co = null;
        }
    }
}

/*
 * In-game HUD that shows and hides itself in response to game-flow events published through
 * Game.delegateMgr, fills a progress image by how far the followed position has moved between two
 * level positions, and labels the current and next composite tiers. Awake stores the instance in a
 * static field, and Start wires the event subscriptions. The tier-change handler is attached to a
 * static delegate only while the component is enabled. Show and close animations are started
 * before the base UISub handling runs.
 */
using DG.Tweening;
using ETModel.Common;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace ETModel.Encore
{
    public class UISub_Gaming : UISub
    {
        public static UISub_Gaming instance;
        public Slider s;
        public Text bottom_numR;
        public Text bottom_numL;

        public Text top_numR;
        public Text top_numL;
        public Text lvlR;
        public Text lvlL;

        public Image distanceSlider;
        public Image iconImgR;
        public Image iconImgL;

        public Animator anim;

        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }

        public void Start()
        {
            // Keeps an Animator assigned in the inspector and only falls back to the one on this
            // GameObject when the field is null.
            anim = anim ?? gameObject.GetComponent<Animator>();
            Game.delegateMgr.Sub<AllDelegate.GameEnd>(this, OnGameEnd);
            Game.delegateMgr.Sub<AllDelegate.GameMainMenu>(this, _ => { Hide(); });
            Game.delegateMgr.Sub<AllDelegate.GameStartNew>(this, OnGameStartNew);
            Game.delegateMgr.Sub<AllDelegate.GameEntry>(this, _ => { Hide(); });
            Game.delegateMgr.Sub<AllDelegate.GameStartRevive>(this, OnGameStartRevive);
            
            Game.delegateMgr.Sub<FollowMove>(this, OnFollow);
        }

        void OnFollow(FollowMove obj)
        {
            if (Game.GetMgr(out LevelFragMgrComp compMgr))
            {
                // Fraction of the run covered. For example, LevelOnePos.x 0, LevelTwoPos.x 108 and
                // maxTran.x 50 give 50 / (108 - 0 - 8) = 0.5. Subtracting 8 shortens the span, so
                // the bar is full once maxTran.x reaches LevelTwoPos.x - 8.
                var p = (obj.maxTran.x - compMgr.LevelOnePos.x) / (compMgr.LevelTwoPos.x - compMgr.LevelOnePos.x - 8f);
                // The clamp keeps the fill in 0..1 when the target is behind the first position or
                // past the shortened end.
                distanceSlider.fillAmount = Mathf.Clamp01(p);
            }
        }

        public void OnChangeExp(float value)
        {
            s.value = value;
        }

        void OnChangeExp(AllDelegate.Level_ChangeExp obj)
        {
            s.value = obj.value;
        }

        /// <summary>
        /// Attached here rather than in Start, so tier labels update only while the panel is
        /// enabled; OnDisable detaches the same handler.
        /// </summary>
        void OnEnable()
        {
            AllDelegate.LevelChangeCompTier += OnChangeCompTier;
        }

        void OnDisable()
        {
            AllDelegate.LevelChangeCompTier -= OnChangeCompTier;
        }

        void OnChangeCompTier(AllDelegate.Level_ChangeCompTier obj)
        {
            // The left side shows the requirement of the entry keyed compTier - 1 and the right
            // side the entry keyed compTier, both taken from the event.
            CompositeConfig l = Game.SingletonMgrComp.compositeDtDict[obj.compTier - 1];
            CompositeConfig r = Game.SingletonMgrComp.compositeDtDict[obj.compTier];

            bottom_numL.text = l.need.ToString();
            bottom_numR.text = r.need.ToString();

            // Level and shown-level labels read from the singleton's current data rather than from
            // the event, and each right label is its left label plus one.
            lvlL.text = $"lv{Game.SingletonMgrComp.currentLevelDt.compTier}";
            lvlR.text = $"lv{Game.SingletonMgrComp.currentLevelDt.compTier + 1}";

            top_numL.text = Game.SingletonMgrComp.m_playerDt.showLevel.ToString();
            top_numR.text = (Game.SingletonMgrComp.m_playerDt.showLevel + 1).ToString();
        }


        public override void OnShowing()
        {
            anim.Play("Show");
            base.OnShowing();
        }

        public override void OnClosing()
        {
            anim.Play("Close");
            base.OnClosing();
        }

        void OnGameEnd(AllDelegate.GameEnd obj)
        {
            Game.uiMgr.Close(main.UIType);
        }

        void Hide()
        {
            Game.uiMgr.Close(main.UIType);
        }

        void OnGameStartNew(AllDelegate.GameStartNew obj)
        {
            // When isObs is set, the panel stays hidden on new games and on revives.
            if (LevelTestHelper.instance.isObs) return;
            // Progress resets only on a new game; a revive shows the panel with the existing
            // value.
            s.value = 0;
            Game.uiMgr.Show(main.UIType);
        }

        void OnGameStartRevive(AllDelegate.GameStartRevive obj)
        {
            if (LevelTestHelper.instance.isObs) return;
            Game.uiMgr.Show(main.UIType);
        }
    }
}

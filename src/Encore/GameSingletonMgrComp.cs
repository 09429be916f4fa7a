/*
 * Keeps the per-session and per-level game state: try and pass counters, play timers, the player's
 * saved progress, the current level's score, experience and composite tier, and the expansion
 * value shown on screen. Setup runs in Awake. When the ConfigMgr event arrives, it loads the tier
 * table and common config, loads saved PlayerData, normalizes it and saves it back, then builds a
 * fresh LevelData and starts localization and the PreloadNext trigger. During play, other code
 * calls the LevelDt_ methods as blocks are added or removed; Update drives the timers through
 * AllDelegate.Update, and LateUpdate turns each frame's score changes into score-panel values.
 * PlayerDt_LevelUp advances and saves the level against a cap of curMaxLevel minus
 * levelIgonreCount, and OnRemoteSettings raises that count.
 */
using DG.Tweening;
using ETModel.Common;
using System;
using UnityEngine;

namespace ETModel.Encore
{
    /// <summary>
    /// 游戏单例管理组件
    /// </summary>
    public class GameSingletonMgrComp : MonoMgr<GameSingletonMgrComp>
    {
        //数据区域
        #region 玩家数据
        public int levelPassed; //通过次数  (优化，直接作为主参数)
        /// <summary>
        /// Raised by LevelDt_NewLevel for every new level, while levelPassed rises only through
        /// LevelPassPlus.
        /// </summary>
        public int levelTried; //尝试次数  
        #endregion

        #region 关卡内参数
        /// <summary>
        /// Seconds of play since the last pause. OnQuit clears it for any GamePauseOrFocus event
        /// that is not a pause coming from pause; the two timers below are never cleared here.
        /// </summary>
        float totalGameTimeBeforePause;
        float totalGameTime;  //游戏时间  
        float levelGameTime;//关卡游戏时间
        /// <summary>
        /// Consecutive tries of the same level: LevelDt_NewLevel raises it after a loss and sets it
        /// back to 1 after a win.
        /// </summary>
        public int singleLevelTryiedTimes;
        /// <summary>
        /// Counted by OnQuit for each event that has both isPause and fromPause set.
        /// </summary>
        public int pauseTimes;
        public bool useUnityAds;
        #endregion

        public int levelPassedPercent
        {
            get
            {
                // Pass ratio handed to MathfHelper.NumFormat with 100 and 10. Max(1, …) keeps the
                // divisor at least 1, so with no tries the ratio is 0, and 3 passes out of 4 tries
                // give 0.75.
                return MathfHelper.NumFormat((float)levelPassed / Mathf.Max(1, levelTried), 100, 10);
            }
        }
        public int totalGameTimeBeforePauseFormat
        {
            get
            {
                // The timers hold seconds summed from Time.deltaTime. The two total timers go to
                // NumFormat with a factor of 1/60 and 1, and the level timer with 1 and 10.
                return MathfHelper.NumFormat(totalGameTimeBeforePause, 1 / 60f, 1);
            }
        }
        public int totalGameTimeFormat
        {
            get
            {
                return MathfHelper.NumFormat(totalGameTime, 1 / 60f, 1);
            }
        }
        public int levelGameTimeFormat
        {
            get
            {
                return MathfHelper.NumFormat(levelGameTime, 1, 10);
            }
        }
        /// <summary>
        /// 游戏是否进行中
        /// </summary>
        public bool IsInGaming { get => Game.GameProcessMgrComp.IsInGaming; }
        #region 游戏内变化的参数
        /// <summary>
        /// Seconds gathered by TryColorChange toward its next once-per-second tier broadcast.
        /// </summary>
        private float changeColorTimer;
        #endregion

        public AllDelegate.GameEntry generateInfo;
        //配置数据
        #region 游戏配置数据
        public CompositeConfig[] compositeDtDict; //状态编排配置信息

        private GameCommonConfig gameCommonConfig;//游戏配置表

        /// <summary>
        /// Lowers the level cap curMaxLevel - levelIgonreCount used by Awake and PlayerDt_LevelUp;
        /// OnRemoteSettings raises it.
        /// </summary>
        public int levelIgonreCount;

        public NumExpansionConfig numExpansionConfig;

        public ETModel.Common.GameCommonConfig m_gameCommonConfig => gameCommonConfig;

        public NumExpansionConfig m_numExpansionConfig => numExpansionConfig;
        #endregion

        #region 关卡数据
        //关卡数据
        private PlayerData playerDt; //角色数据【永久保存的】
        public LevelData currentLevelDt;//现在处于的关卡数据【永久保存的】
        /// <summary>
        /// Set to the outgoing currentLevelDt by LevelDt_NewLevel; Awake points it at the same
        /// object as currentLevelDt.
        /// </summary>
        private LevelData preLevelDt; //上一个阶段的关卡数据 
        /// <summary>
        /// Expansion tween from LevelDt_Reset. It is killed before each new tween and whenever an
        /// experience change sets expansion directly, so an older tween cannot overwrite the newer
        /// value.
        /// </summary>
        private Tween _t;
        /// <summary>
        /// Builds a new LevelData at tier 1 with no expansion on every read, so each level gets its
        /// own instance.
        /// </summary>
        public static LevelData DefaultLevelData => new LevelData() { compTier = 1, expansion = 0 };

        public PlayerData m_playerDt => playerDt;
        public LevelData m_preLevelDt => preLevelDt;
        #endregion

        private UISub_InGameScorePanel scorePanel;
        private LevelFragMgrComp levelMgr;
        //关卡信息
        int thisFramAddedScore;
        /// <summary>
        /// Blocks counted in this level's score. scoreMax is the highest scoreTotal reached since
        /// the last GameStartNew, and thisFramAddedScore is the net change in the current frame.
        /// </summary>
        int scoreTotal;
        int scoreMax;
        public bool thisLevelScoreOk;

        private void Update()
        {
            // GameTime is subscribed to this delegate in Awake, so the timers advance on every
            // frame this component updates, whether a game is running or not.
            AllDelegate.Update?.Invoke();
        }

        #region 游戏内changeColor变化
        /// <summary>
        /// Runs only while a level exists. Once more than a second has gathered, it resets the
        /// timer and rebroadcasts the current compTier through LevelChangeCompTier, so each call
        /// sends at most one broadcast.
        /// </summary>
        public void TryColorChange()
        {
            if (currentLevelDt != null)
            {
                changeColorTimer += Time.deltaTime;
                if (changeColorTimer > 1f)
                {
                    changeColorTimer = 0;
                    AllDelegate.LevelChangeCompTier?.Invoke(new AllDelegate.Level_ChangeCompTier { compTier = currentLevelDt.compTier });
                }
            }
        }
        #endregion
        #region 游戏内计时
        public void GameTime()
        {
            totalGameTimeBeforePause += Time.deltaTime;//时间差计算器
            levelGameTime += Time.deltaTime;
            totalGameTime += Time.deltaTime;
        }
        #endregion
        #region 生成器角色
        public AllDelegate.GameEntry GetGenerateLevelInfo()
        {
            generateInfo = new AllDelegate.GameEntry();
            // A positive rndLevel means the player is at the cap and replaying: rndLevel is then
            // reported as the level and isCurrentLevelRnd is set; otherwise currentLevel is used.
            generateInfo.currentLevel = (playerDt.rndLevel > 0) ? playerDt.rndLevel : playerDt.currentLevel;
            generateInfo.isCurrentLevelRnd = playerDt.rndLevel > 0;
            return generateInfo;
        }
        #endregion
        public void LevelPassPlus()
        {
            levelPassed++;
        }

        #region 不断卡关的测试？
        /// <summary>
        /// Waits one frame, then advances the level. With a cap of 50, currentLevel 49 becomes 50
        /// with rndLevel 0; at 50 it stays 50 and rndLevel rises by one per call. showLevel grows
        /// by at least one on every call, and maxLevel follows currentLevel upward. The data is
        /// saved only when a SaverMgr is found.
        /// </summary>
        public async UniRx.Async.UniTaskVoid PlayerDt_LevelUp()
        {
            await UniRx.Async.UniTask.Yield();
            if (playerDt.currentLevel < m_gameCommonConfig.curMaxLevel - levelIgonreCount)
            {
                playerDt.currentLevel++;
                playerDt.rndLevel = 0;
            }
            else
            {
                playerDt.currentLevel = m_gameCommonConfig.curMaxLevel - levelIgonreCount;
                playerDt.rndLevel++;
            }
            playerDt.showLevel = Mathf.Max(playerDt.showLevel + 1, playerDt.currentLevel);
            if (playerDt.maxLevel < playerDt.currentLevel)
            {
                playerDt.maxLevel = playerDt.currentLevel;
            }

            if (Game.GetMgr<SaverMgr>(out var save))
            {
                Log.Debug(playerDt.ToString());
                save.Save(playerDt);
            }
        }
        #endregion
        /// <summary>
        /// Clears the level timer, counts a try, keeps the old LevelData as preLevelDt and puts a
        /// fresh default in its place. A loss on an existing level adds to singleLevelTryiedTimes;
        /// a win, or no earlier level, sets it to 1.
        /// </summary>
        public void LevelDt_NewLevel(bool islastwin)
        {
            levelGameTime = 0;
            levelTried++;
            preLevelDt = currentLevelDt;
            currentLevelDt = DefaultLevelData;
            if (preLevelDt != null && !islastwin)
            {
                singleLevelTryiedTimes++;
            }
            else
            {
                singleLevelTryiedTimes = 1;
            }
        }
        //加分
        public void LevelDt_AddScore(BlockMain bl)
        {
            // Score per block is the supply of table slot tier - 1, so bl.tier must lie between 1
            // and the table length.
            int add = compositeDtDict[bl.tier - 1].supply;
            currentLevelDt.score += add;
        }
        public void LevelDt_Reset()
        {
            //先把过去的清掉，再继续执行
            _t?.Kill();
            // Tweens expansion from its current value to 0 over 0.5 seconds and pushes each step
            // to EncoreSub_Expansion, so the visual shrinks along with the data.
            _t = DOTween.To(() => currentLevelDt.expansion, x => currentLevelDt.expansion = x, 0, 0.5f)
            .OnUpdate(() =>
            {
                EncoreSub_Expansion.instance.SetExpansion(currentLevelDt.expansion);
            });
        }
        #region 升级
        /// <summary>
        /// Adds the block's supply as experience only while compTier is below
        /// compositeDtDict.Length - 1, which is 7 with the 8-slot table; at or above that, the call
        /// does nothing. It then recomputes and shows expansion, moves up at most one tier, and
        /// sends the progress within the tier to the gaming UI.
        /// </summary>
        public void LevelDt_AddExp(BlockMain bl)
        {
            int add = Game.SingletonMgrComp.CompositeDT_GetCfg(bl.tier).supply;
            if (currentLevelDt.compTier < compositeDtDict.Length - 1) //不爆的话
            {
                #region 更新exp
                currentLevelDt.exp += add;
                #endregion
                #region 计算缩放
                var v = 0.0f;
                // Expansion is MathfHelper.Root of exp / expansionBase with expansionRoot, capped
                // at 2.1, and also capped at maxBig when LevelTestHelper.isObs is set.
                if (LevelTestHelper.instance.isObs)
                {
                    v = Mathf.Min(LevelTestHelper.instance.maxBig, 2.1f, MathfHelper.Root((float)currentLevelDt.exp / (float)numExpansionConfig.expansionBase, numExpansionConfig.expansionRoot));

                }
                else
                {
                    v = Mathf.Min(2.1f, MathfHelper.Root((float)currentLevelDt.exp / (float)numExpansionConfig.expansionBase, numExpansionConfig.expansionRoot));
                }
                _t?.Kill();
                currentLevelDt.expansion = v;
                EncoreSub_Expansion.instance.SetExpansion(currentLevelDt.expansion);
                #endregion
                #region 升级
                // Slot compTier holds the experience needed to leave the current tier. Reaching it
                // raises the tier by one and broadcasts the new tier.
                if (compositeDtDict[currentLevelDt.compTier].need <= currentLevelDt.exp)
                {
                    currentLevelDt.compTier++;
                    AllDelegate.LevelChangeCompTier?.Invoke(new AllDelegate.Level_ChangeCompTier { compTier = currentLevelDt.compTier });
                }
                #endregion
                #region slider
                // Progress within the current tier: with need 10 at slot compTier - 1 and 30 at
                // slot compTier, exp 15 gives (15 - 10) / (30 - 10) = 0.25. It is computed after
                // any tier change, so a tier-up measures from the new tier's floor.
                var tierProgress = (float)(currentLevelDt.exp - compositeDtDict[currentLevelDt.compTier - 1].need) / (float)(compositeDtDict[currentLevelDt.compTier].need - compositeDtDict[currentLevelDt.compTier - 1].need);
                UISub_Gaming.instance.OnChangeExp(tierProgress);
                #endregion

            }
        }

        private void Start()
        {
            ///把进度状态设置为0
            Game.delegateMgr.Sub<AllDelegate.GameStartNew>(this, OnNew);
        }
        /// <summary>
        /// Runs on each GameStartNew and clears the score totals, the level's score flag and the
        /// win flag before play starts.
        /// </summary>
        private void OnNew(AllDelegate.GameStartNew obj)
        {
            scoreMax = 0;
            scoreTotal = 0;
            thisLevelScoreOk = false;
            Game.GameProcessMgrComp.isToWin = false;
        }
        /// <summary>
        /// Each call counts one point whatever the block is. scoreMax keeps the peak, and later
        /// removals do not lower it.
        /// </summary>
        public void LevelDt_AddScoreInGaming(BlockMain bl)
        {
            thisFramAddedScore++;
            scoreTotal++;
            scoreMax = Mathf.Max(scoreTotal, scoreMax);
        }
        public void LevelDt_RemoveScoreInEnding(BlockMain bl)
        {
            thisFramAddedScore--;
            scoreTotal--;
        }

        /// <summary>
        /// Refreshes the score panel only in frames whose net score change is non-zero, so an add
        /// and a remove in the same frame cancel out and skip the refresh. levelMgr and scorePanel
        /// are looked up once and then cached.
        /// </summary>
        private void LateUpdate()
        {
            if (IsInGaming)
            {
            if (thisFramAddedScore != 0)
                {
                    levelMgr = levelMgr ?? Game.GetMgr<LevelFragMgrComp>();
                    int scoreNeed = levelMgr.levelCfg.scoreNeed;
                    scorePanel = scorePanel ?? UISub_InGameScorePanel.instance;
                    // In play, the bar is the share of scoreNeed reached: scoreNeed 20 and
                    // scoreTotal 10 give SetValue(0.5, 0). From scoreNeed upward the bar is full
                    // and the second value is log base 4 of the ratio, so 80 of 20 gives 1;
                    // reaching scoreNeed also sets isToWin and thisLevelScoreOk.
                    var precent = (float)scoreTotal / (float)scoreNeed;
                    if (scoreTotal >= scoreNeed)
                    {
                        thisLevelScoreOk = true;
                        Game.GameProcessMgrComp.isToWin = true;
                        var valueWin = Mathf.Log(precent, 4);
                        scorePanel.SetValue(1, valueWin);
                    }
                    else
                    {
                        Game.GameProcessMgrComp.isToWin = false;
                        scorePanel.SetValue(precent, 0);
                    }
                }
            }
            else
            {
                //一旦进入gameover
                if (thisFramAddedScore != 0)
                {
                    levelMgr = levelMgr ?? Game.GetMgr<LevelFragMgrComp>();
                    int scoreNeed = levelMgr.levelCfg.scoreNeed;

                    scorePanel = scorePanel ?? UISub_InGameScorePanel.instance;
                    // After play ends, difference is how far the total has fallen from its peak.
                    // With scoreNeed 20, scoreMax 30 and scoreTotal 20, the difference of 10 is
                    // within scoreNeed, so the panel gets 1 - 10/20 = 0.5 and log4(30/20) ≈ 0.29.
                    // With scoreMax 60 and scoreTotal 30, the difference of 30 exceeds scoreNeed,
                    // so the bar is 0 and the second value is log4((30 + 20) / 20) ≈ 0.66.
                    var difference = scoreMax - scoreTotal;
                    if (difference > scoreNeed)
                    {
                        var valueWin = Mathf.Log((float)(scoreTotal + scoreNeed) / (float)scoreNeed, 4);
                        scorePanel.SetValue(0, valueWin);
                    }
                    else
                    {
                        var valueWin = Mathf.Log((float)scoreMax / (float)scoreNeed, 4);
                        var valueLose = (float)difference / (float)scoreNeed;
                        scorePanel.SetValue(1 - valueLose, valueWin);
                    }
                }
            }

            // Cleared every frame, so the next frame's check sees only its own changes.
            thisFramAddedScore = 0;
        }

        /// <summary>
        /// Takes the block's supply off experience only while compTier is above 1; at tier 1
        /// nothing changes. Expansion is recomputed the same way as in LevelDt_AddExp, and at most
        /// one tier is lost per call.
        /// </summary>
        public void LevelDt_RemoveExp(BlockMain bl)
        {
            int add = Game.SingletonMgrComp.CompositeDT_GetCfg(bl.tier).supply;
            if (currentLevelDt.compTier > 1) //不爆的话
            {
                #region 更新exp
                currentLevelDt.exp -= add;
                #endregion
                #region 计算缩放
                var v = 0.0f;
                if (LevelTestHelper.instance.isObs)
                {
                    v = Mathf.Min(LevelTestHelper.instance.maxBig, 2.1f, MathfHelper.Root((float)currentLevelDt.exp / (float)numExpansionConfig.expansionBase, numExpansionConfig.expansionRoot));
                }
                else
                {
                    v = Mathf.Min(2.1f, MathfHelper.Root((float)currentLevelDt.exp / (float)numExpansionConfig.expansionBase, numExpansionConfig.expansionRoot));
                }
                _t?.Kill();
                currentLevelDt.expansion = v;
                EncoreSub_Expansion.instance.SetExpansion(currentLevelDt.expansion);
                #endregion
                #region 降级
                // Slot compTier - 1 holds the threshold into the current tier; below it, one tier is lost.
                if (compositeDtDict[currentLevelDt.compTier - 1].need > currentLevelDt.exp)
                {
                    currentLevelDt.compTier--;
                    AllDelegate.LevelChangeCompTier?.Invoke(new AllDelegate.Level_ChangeCompTier { compTier = currentLevelDt.compTier });
                    Log.Test("降级");
                }
                #endregion
            }
        }
        public void LevelDt_RemoveExpSlider()
        {
        }
        #endregion

        #region tier对应配置表
        /// <summary>
        /// Maps a tier to table slot tier - 1. It returns null for tiers outside 1 to
        /// compositeDtDict.Length - 1, so with 8 slots, tier 8 also returns null.
        /// </summary>
        public CompositeConfig CompositeDT_GetCfg(int tier)
        {
            if (tier > 0 && tier < compositeDtDict.Length)
            {
                return compositeDtDict[tier - 1];
            }
            else return null;
        }
        #endregion

        /// <summary>
        /// Saves playerDt only when a SaverMgr is found; otherwise nothing is written.
        /// </summary>
        public void SavePlayerData()
        {
            if (Game.GetMgr<SaverMgr>(out var save))
            {
                save.Save(playerDt);
            }
        }


        protected override void Awake()
        {
            base.Awake();
            // Table slots are indexed by tier - 1, so config tiers must run from 1 to 8.
            compositeDtDict = new CompositeConfig[8];
            Game.GetMgr<SaverMgr>(out var saver);
            // Everything that needs configuration waits for the ConfigMgr event; until it fires,
            // playerDt, currentLevelDt and the config fields stay unset.
            Game.delegateMgr.Sub<ConfigMgr>(this, (mgr) =>
            {
                gameCommonConfig = mgr.GetOne<GameCommonConfig>();
                numExpansionConfig = mgr.GetOne<NumExpansionConfig>();

                foreach (var v in mgr.GetAll<CompositeConfig>())
                {
                    compositeDtDict[v.tier - 1] = v;
                }
                #region resources

                playerDt = saver.LoadData<PlayerData>();
                // Normalizes saved progress against the cap curMaxLevel - levelIgonreCount. With a
                // cap of 50 and a save holding currentLevel 55 and maxLevel 60, maxLevel stays 60
                // and is then clamped to 50, and currentLevel is pulled down to 50 while rndLevel
                // is kept. A currentLevel below the cap clears rndLevel instead.
                playerDt.currentLevel = Mathf.Max(1, playerDt.currentLevel);
                playerDt.showLevel = Mathf.Max(playerDt.showLevel, playerDt.currentLevel);
                playerDt.maxLevel = Mathf.Max(playerDt.currentLevel, playerDt.maxLevel);
                playerDt.maxLevel = Mathf.Min(playerDt.maxLevel, m_gameCommonConfig.curMaxLevel - levelIgonreCount);
                if (playerDt.currentLevel < m_gameCommonConfig.curMaxLevel - levelIgonreCount)
                {
                    playerDt.rndLevel = 0;
                }
                else
                {
                    playerDt.currentLevel = m_gameCommonConfig.curMaxLevel - levelIgonreCount;
                }

                if (playerDt.maxLevel < playerDt.currentLevel)
                {
                    playerDt.maxLevel = playerDt.currentLevel;
                }

                // The normalized data is written back before the level data is built.
                saver.Save(playerDt);
                Log.Debug(playerDt.ToString());
                #endregion
                #region
                // Both fields start as the same default object, so preLevelDt is not null when the
                // first LevelDt_NewLevel runs.
                currentLevelDt = DefaultLevelData;
                preLevelDt = currentLevelDt;
                #endregion

                SetLanguageAndPreloadNext();
            });


            #region 事件订阅   //从源头解决关卡改变的问题    
            // Static delegates; OnDestroy removes these handlers and the RemoteSettings one.
            AllDelegate.TryColorChange += TryColorChange;
            AllDelegate.Update += GameTime;
            Game.delegateMgr.Sub<AllDelegate.GamePauseOrFocus>(this, OnQuit);
            #endregion
            RemoteSettings.Updated += OnRemoteSettings;
        }

        private void OnRemoteSettings()
        {
            // Reads a comma-separated IgnoreLevels value, and each entry that parses as a
            // non-negative integer raises levelIgonreCount by one. Only the count is kept, and
            // each Updated event adds to the current value, so 3,7,x,-1 adds 2.
            string configstr = RemoteSettings.GetString("IgnoreLevels", "");
            if (!string.IsNullOrEmpty(configstr))
            {
                var strs = configstr.Split(',');
                foreach (var v in strs)
                {
                    if (int.TryParse(v, out int ignoredLevel))
                    {
                        if (ignoredLevel >= 0)
                        {
                            levelIgonreCount++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A pause that comes from pause counts as one pause; any other pause or focus event clears
        /// the time-since-pause timer.
        /// </summary>
        private void OnQuit(AllDelegate.GamePauseOrFocus obj)
        {
            if (obj.isPause && obj.fromPause)
            {
                pauseTimes++;
            }
            else
            {
                totalGameTimeBeforePause = 0;
            }
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            AllDelegate.TryColorChange -= TryColorChange;
            AllDelegate.Update -= GameTime;
            RemoteSettings.Updated -= OnRemoteSettings;
        }

        /// <summary>
        /// Static and fire-and-forget. It waits one frame, picks English when LevelTestHelper.isObs
        /// is set and the default language otherwise, then fires PreloadNext even when no
        /// localization component exists.
        /// </summary>
        internal async static void SetLanguageAndPreloadNext()
        {
            await UniRx.Async.UniTask.Yield();

            LocalizeMgr local = Game.localizationComponent;
            if (local)
            {
                if (LevelTestHelper.instance.isObs)
                {
                    local.SetEnLanguage();
                }
                else
                {
                    local.SetDefualtLanguage();
                }
            }
            Log.Debug("LocalizeMgr done");
            Game.GameProcessMgrComp.TryFire(GameProcessMgrComp.Trigger.PreloadNext);
        }
    }
}

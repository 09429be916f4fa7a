/*
 * Runs the game's lifecycle as a state machine built on Stateless types. The boot stages advance
 * one PreloadNext trigger at a time into the main menu, and play then moves between a round, its
 * loss or end states, and back. Each configured state sends its activation, and every state except
 * the boot stages and MainMenu also sends its entry, to two shared async handlers. These switch on
 * fsm.State to log analytics, play sound and haptics, and fire typed messages through
 * Game.delegateMgr. The fields lastState, isLastWin and isToWin carry round results between
 * handlers, and other code drives the machine through TryFire.
 */
using System;
using UniRx.Async;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using Stateless;

namespace ETModel.Encore
{
    /// <summary>
    /// Singleton manager through MonoMgr; the constructor configures every transition and
    /// subscribes to pause/focus messages, so both are in place as soon as an instance exists.
    /// </summary>
    public class GameProcessMgrComp : MonoMgr<GameProcessMgrComp>
    {
        /// <summary>
        /// The numeric values are fixed explicitly; values 0 to 3 are the boot stages, passed in
        /// that order before MainMenu.
        /// </summary>
        public enum EGameState
        {
            _Any = -1,

            _AppPlay = 0,
            _AALoadDone = 1,
            _ConfigDone = 2,
            _GameSingletonDone = 3,

            MainMenu = 4,

            GameLose_1 = 5,
            GameLose_1UI = 6,
            GameLose_2 = 7,
            GameLose_2UI = 8,
            
            GameWinUI = 9,
            GameEnd = 10,

            NewGaming = 11,
            ReviveGameing = 12,
        }

        /// <summary>
        /// Permitted pairs in the constructor: PreloadNext advances the boot stages; GameStart
        /// leaves MainMenu, GameEnd or either loss state; EncoreRevive is permitted only from
        /// GameLose_1; GameLose and GameWin only from NewGaming and ReviveGameing.
        /// </summary>
        public enum Trigger
        {
            Default = -1,

            MainMenu = 0,
            PreloadNext,
            GameStart,
            EncoreRevive,
            

            GameLose,
            GameWin,
        }
        [ShowInInspector]
        public EGameState fsmState => fsm != null ? fsm.State : EGameState.MainMenu;

        /// <summary>
        /// Written by the loss and end handlers; GameLose_2 records GameLose_1 here rather than
        /// itself.
        /// </summary>
        public EGameState lastState = EGameState.MainMenu;

        /// <summary>
        /// Built starting in _AppPlay with FiringMode.Queued; the _Any value is passed to the MyFsm
        /// constructor alongside them.
        /// </summary>
        public MyFsm<EGameState, Trigger> fsm = new MyFsm<EGameState, Trigger>(EGameState._Any, EGameState._AppPlay, FiringMode.Queued);

        /// <summary>
        /// Read only by the GameEnd activation to choose the win path or the score-short loss path;
        /// nothing in this class sets it, so it must be set before GameWin is fired.
        /// </summary>
        public bool isToWin = false;
        /// <summary>
        /// Set false by both loss activations and by a non-winning GameEnd, true by a winning
        /// GameEnd; read when NewGaming is entered and activated to tell level setup and listeners
        /// how the last round ended.
        /// </summary>
        private bool isLastWin = false;

        /// <summary>
        /// Uses the non-short-circuit | on two bools, so both checks run; the result equals ||.
        /// </summary>
        public bool IsInGaming => IsProcessState(EGameState.ReviveGameing) | IsProcessState(EGameState.NewGaming);

        public GameProcessMgrComp() : base()
        {
            // Boot chain: four PreloadNext fires take _AppPlay through _AALoadDone, _ConfigDone
            // and _GameSingletonDone to MainMenu. These states register no entry handler, only
            // activation.
            fsm.Configure(EGameState._AppPlay)
                .Permit(Trigger.PreloadNext, EGameState._AALoadDone)
                .OnActivateAsync(OnActivate);

            fsm.Configure(EGameState._AALoadDone)
                .Permit(Trigger.PreloadNext, EGameState._ConfigDone)
                .OnActivateAsync(OnActivate);

            fsm.Configure(EGameState._ConfigDone)
                .Permit(Trigger.PreloadNext, EGameState._GameSingletonDone)
                .OnActivateAsync(OnActivate);

            fsm.Configure(EGameState._GameSingletonDone)
                .Permit(Trigger.PreloadNext, EGameState.MainMenu)
                .OnActivateAsync(OnActivate);

            // MainMenu permits only GameStart and has no entry handler, so OnEnter's MainMenu case
            // is never reached through this configuration.
            fsm.Configure(EGameState.MainMenu)
                .Permit(Trigger.GameStart, EGameState.NewGaming)
                .OnActivateAsync(OnActivate)
                ;





            // A loss during a new round goes to GameLose_1, the only state that permits
            // EncoreRevive.
            fsm.Configure(EGameState.NewGaming)
                .Permit(Trigger.GameLose, EGameState.GameLose_1)
                .Permit(Trigger.GameWin, EGameState.GameEnd)
                .Permit(Trigger.MainMenu, EGameState.MainMenu)
                .OnEntryAsync(OnEnter)
                .OnActivateAsync(OnActivate);

            // A loss during a revived round goes to GameLose_2, which permits no revive, so each
            // round allows at most one revive.
            fsm.Configure(EGameState.ReviveGameing)
                .Permit(Trigger.GameLose, EGameState.GameLose_2)
                .Permit(Trigger.GameWin, EGameState.GameEnd)
                .Permit(Trigger.MainMenu, EGameState.MainMenu)
                .OnEntryAsync(OnEnter)
                .OnActivateAsync(OnActivate);


            // GameWin from either play state lands here whether or not the round was won; isToWin
            // decides the outcome in OnActivate.
            fsm.Configure(EGameState.GameEnd)
                .Permit(Trigger.GameStart, EGameState.NewGaming)
                .Permit(Trigger.MainMenu, EGameState.MainMenu)
                .OnEntryAsync(OnEnter)
                .OnActivateAsync(OnActivate);

            fsm.Configure(EGameState.GameLose_1)
                .Permit(Trigger.GameStart, EGameState.NewGaming)
                .Permit(Trigger.MainMenu, EGameState.MainMenu)
                .Permit(Trigger.EncoreRevive, EGameState.ReviveGameing)
                .OnEntryAsync(OnEnter)
                .OnActivateAsync(OnActivate);

            fsm.Configure(EGameState.GameLose_2)
                .Permit(Trigger.GameStart, EGameState.NewGaming)
                .Permit(Trigger.MainMenu, EGameState.MainMenu)
                .OnEntryAsync(OnEnter)
                .OnActivateAsync(OnActivate);



            // Registered with this instance as owner; OnQuit runs on each GamePauseOrFocus
            // message.
            Game.delegateMgr.Sub<AllDelegate.GamePauseOrFocus>(this, OnQuit);
        }

        /// <summary>
        /// Logs a preference snapshot only when the message has both isPause and fromPause set and
        /// both the Facebook and rate-my-app managers can be obtained; otherwise it does nothing.
        /// </summary>
        private void OnQuit(AllDelegate.GamePauseOrFocus obj)
        {
            if (obj.isPause && obj.fromPause &&
                Game.GetMgr(out SDK_FaceBookComponent fbMgr) && 
                Game.GetMgr(out SDK_RateMyAppMgrComp rateMgr) && fbMgr != null)
            {
                fbMgr.LogAppEvent("fb_mobile_player_prefer", null,
                    ("fb_pause_times", Game.SingletonMgrComp.pauseTimes),
                    ("fb_lvl_level", Game.SingletonMgrComp.m_playerDt.currentLevel),
                    ("fb_lvl_showlevel", Game.SingletonMgrComp.m_playerDt.showLevel),
                    ("fb_fps", MathfHelper.NumFormat(UISub_Fps.instance.fps, 1f, 3)),
                    ("fb_is_audio_on", Game.SingletonMgrComp.m_playerDt.isAudioOn),
                    ("fb_is_shake_on", Game.SingletonMgrComp.m_playerDt.isShakeOn2),
                    ("fb_is_remove_ads", Game.SingletonMgrComp.m_playerDt.isRemoveAds),
                    ("fb_rated", rateMgr.dt.rated),
                    ("fb_total_time_before_pause_section", Game.SingletonMgrComp.totalGameTimeBeforePauseFormat),
                    ("fb_level_passed_totally", Game.SingletonMgrComp.levelPassed),
                    ("fb_level_pass_percent_section", Game.SingletonMgrComp.levelPassedPercent),
                    ("fb_level_tried_totally", Game.SingletonMgrComp.levelTried))
                    
                    ;
            }
        }

        /// <summary>
        /// Entry handler for NewGaming, ReviveGameing, GameEnd and both loss states; it reads
        /// fsm.State when it runs to pick its branch and awaits each message it fires.
        /// </summary>
        private async UniTask OnEnter()
        {
            Log.Warning($"Fsm OnEnter: {fsm.State}");

            var state = fsm.State;
            switch (state)
            {
                case EGameState.NewGaming:
                    // One frame passes before the level-start event is logged and the level is
                    // built.
                    await UniTask.DelayFrame(1);

                    if (Game.GetMgr(out SDK_FaceBookComponent fbNewGameing))
                    {
                        fbNewGameing.LogAppEvent("fb_mobile_level_start", null,
                            ("fb_lvl_level", Game.SingletonMgrComp.m_playerDt.currentLevel),
                            ("fb_lvl_showlevel", Game.SingletonMgrComp.m_playerDt.showLevel));
                    }
                    // With frame 1, OnDelayedEnter yields once more before the level data is
                    // touched.
                    await OnDelayedEnter(1);

                    // The previous round's result is handed to level setup first; the generated
                    // level info read next supplies the level number and random flag sent in
                    // BeforeGameStart.
                    Game.SingletonMgrComp.LevelDt_NewLevel(isLastWin);
                    var gameLvlInfo = Game.SingletonMgrComp.GetGenerateLevelInfo();

                    var beforeGameStart = new AllDelegate.BeforeGameStart()
                    {
                        lastIsWin = isLastWin,
                        currentLevel = gameLvlInfo.currentLevel,
                        isCurrentLevelRnd = gameLvlInfo.isCurrentLevelRnd
                    };

                    // Awaited, so every BeforeGameStart listener finishes before the closing
                    // one-frame delay and before this handler returns.
                    await Game.delegateMgr.FireAsync(beforeGameStart);

                    await UniTask.DelayFrame(1);

                    break;
                case EGameState.ReviveGameing:
                    if (Game.GetMgr(out SDK_FaceBookComponent fbRev))
                    {
                        fbRev.LogAppEvent("fb_mobile_level_revive", null,
                            ("fb_lvl_level", Game.SingletonMgrComp.m_playerDt.currentLevel),
                            ("fb_lvl_showlevel", Game.SingletonMgrComp.m_playerDt.showLevel));
                    }

                    // Revive entry only logs and yields; placing the player is done by the
                    // activation handler.
                    await OnDelayedEnter(1);

                    break;
                case EGameState.GameLose_1:
                    if (Game.GetMgr(out SDK_FaceBookComponent fbLose1))
                    {
                        fbLose1.LogAppEvent("fb_mobile_level_end", null,
                            ("fb_lvl_level", Game.SingletonMgrComp.m_playerDt.currentLevel),
                            ("fb_lvl_showlevel", Game.SingletonMgrComp.m_playerDt.showLevel),
                            ("fb_end_state", EGameEnd.失败.ToString()),
                            ("fb_player_tier_score", MathfHelper.NumFormat(Game.SingletonMgrComp.currentLevelDt.score, 1f, 10)),
                            ("fb_player_tier", Game.SingletonMgrComp.currentLevelDt.compTier),

                            ("fb_level_single_time_section", Game.SingletonMgrComp.levelGameTimeFormat),
                            ("fb_level_single_tried_section", Game.SingletonMgrComp.singleLevelTryiedTimes),
                            ("fb_level_tried_totally", Game.SingletonMgrComp.levelTried),
                            ("fb_level_passed_totally", Game.SingletonMgrComp.levelPassed),
                            ("fb_level_pass_percent_section", Game.SingletonMgrComp.levelPassedPercent),
                            ("fb_total_time_section", Game.SingletonMgrComp.totalGameTimeFormat));
                    }

                    // Records GameLose_1, then fires GameEnd with isToSettle and is2ndLose both
                    // false.
                    lastState = state;

                    var gameEnd = new AllDelegate.GameEnd()
                    {
                        currentLevel = Game.SingletonMgrComp.m_playerDt.currentLevel,
                        isToSettle = false,
                        is2ndLose = false
                    };

                    await Game.delegateMgr.FireAsync(gameEnd);

                    break;
                case EGameState.GameLose_2:
                    if (Game.GetMgr(out SDK_FaceBookComponent fbLose2))
                    {
                        fbLose2.LogAppEvent("fb_mobile_level_end", null,
                            ("fb_lvl_level", Game.SingletonMgrComp.m_playerDt.currentLevel),
                            ("fb_lvl_showlevel", Game.SingletonMgrComp.m_playerDt.showLevel),
                            ("fb_end_state", EGameEnd.二次失败.ToString()),
                            ("fb_player_tier_score", MathfHelper.NumFormat(Game.SingletonMgrComp.currentLevelDt.score, 1f, 10)),
                            ("fb_player_tier", Game.SingletonMgrComp.currentLevelDt.compTier),

                            ("fb_level_single_time_section", Game.SingletonMgrComp.levelGameTimeFormat),
                            ("fb_level_single_tried_section", Game.SingletonMgrComp.singleLevelTryiedTimes),
                            ("fb_level_tried_totally", Game.SingletonMgrComp.levelTried),
                            ("fb_level_passed_totally", Game.SingletonMgrComp.levelPassed),
                            ("fb_level_pass_percent_section", Game.SingletonMgrComp.levelPassedPercent),
                            ("fb_total_time_section", Game.SingletonMgrComp.totalGameTimeFormat));
                    }

                    // A second loss still records GameLose_1 in lastState; only is2ndLose true in
                    // the message tells the two losses apart.
                    lastState = EGameState.GameLose_1;

                    var gameEnd2 = new AllDelegate.GameEnd()
                    {
                        currentLevel = Game.SingletonMgrComp.m_playerDt.currentLevel,
                        isToSettle = false,
                        is2ndLose = true
                    };

                    await Game.delegateMgr.FireAsync(gameEnd2);

                    break;
                case EGameState.GameEnd:
                    lastState = EGameState.GameEnd;

                    // The only GameEnd message with isToSettle true; is2ndLose is left unassigned
                    // here.
                    var gameEnd3 = new AllDelegate.GameEnd()
                    {
                        currentLevel = Game.SingletonMgrComp.m_playerDt.currentLevel,
                        isToSettle = true
                    };

                    await Game.delegateMgr.FireAsync(gameEnd3);

                    break;
                // The boot and menu states fall through as no-ops; the boot states have no entry
                // handler registered in the constructor.
                case EGameState._AppPlay:
                    break;
                case EGameState._AALoadDone:
                    break;
                case EGameState._ConfigDone:
                    break;
                case EGameState._GameSingletonDone:
                    break;
                case EGameState.MainMenu:
                    break;
            }
        }

        /// <summary>
        /// Compares against the live state, not lastState.
        /// </summary>
        public bool IsProcessState(EGameState state)
        {
            return fsm.State == state;
        }

        /// <summary>
        /// A count of 1 or less, including 0 and negatives, yields once; larger counts wait one
        /// frame fewer than given, so 3 becomes DelayFrame(2).
        /// </summary>
        private async UniTask OnDelayedEnter(int frame)
        {
            if (frame <= 1)
            {
                await UniTask.Yield();
            }
            else
            {
                await UniTask.DelayFrame(frame - 1);
            }
        }

        /// <summary>
        /// Activation handler for every configured state; it reads fsm.State when it runs and sends
        /// that state's messages, mostly with the non-awaited Fire.
        /// </summary>
        private async UniTask OnActivate()
        {
            Log.Test($"Fsm OnActivate: {fsm.State}");

            var state = fsm.State;
            switch (state)
            {
                case EGameState._AALoadDone:
                    // The boot stages fire the manager instance itself as the message, so
                    // listeners can subscribe by manager type.
                    Game.delegateMgr.Fire(Game.GetMgr<LoaderMgr>());
                    break;
                case EGameState._ConfigDone:
                    Game.delegateMgr.Fire(Game.GetMgr<ConfigMgr>());
                    break;
                case EGameState._GameSingletonDone:
                    
                    // A one-frame yield comes before announcing the singleton manager, then the
                    // generated level info is fired and awaited after the enter sound starts.
                    await UniTask.Yield();

                    Game.delegateMgr.Fire(Game.GetMgr<GameSingletonMgrComp>());
                    
                    var gameLvlInfo = Game.SingletonMgrComp.GetGenerateLevelInfo();

                    if (Game.GetMgr(out EncoreAudioMgrComp audio))
                    {
                        audio.TryPlay("fx_enter", true, 1f, 0.5f);
                    }
                    await Game.delegateMgr.FireAsync(gameLvlInfo);
                    break;
                case EGameState.MainMenu:
                    // The static OnGameManu callback is invoked before the GameMainMenu message is
                    // fired.
                    AllDelegate.OnGameManu?.Invoke();
                    
                    Game.delegateMgr.Fire(new AllDelegate.GameMainMenu());
                    break;
                case EGameState.NewGaming:
                    var newGaming = new AllDelegate.GameStartNew()
                    {
                        lastIsWin = isLastWin,
                        currentLevel = Game.SingletonMgrComp.m_playerDt.currentLevel
                    };
                    Game.delegateMgr.Fire(newGaming);
                    break;
                case EGameState.ReviveGameing:

                    // Takes recorded position 0 from EncoreMain's EncroreSub_RecordPosition
                    // component, then keeps it on the road.
                    var recordPosComp = EncoreMain.instance.GetComponent<EncroreSub_RecordPosition>();
                    var revivePos = recordPosComp.GetRevivePos(0);

                    var roadWidth = Game.SingletonMgrComp.m_gameCommonConfig.roadWidth;

                    // Shifts 2 units toward negative x, then keeps z at least 2 units from each
                    // road edge: with roadWidth 10, z is clamped to [-3, 3]; y is held between 1
                    // and 2.
                    revivePos.x -= 2;
                    revivePos.z = Mathf.Clamp(revivePos.z, -roadWidth / 2f + 2, roadWidth / 2f - 2);
                    revivePos.y = Mathf.Clamp(revivePos.y, 1, 2);

                    var gameStartRevive = new AllDelegate.GameStartRevive()
                    {
                        positon = revivePos
                    };

                    // The adjusted position reaches listeners only through GameStartRevive's
                    // positon field.
                    Game.delegateMgr.Fire(gameStartRevive);
                    break;
                case EGameState.GameLose_1:

                    if (Game.GetMgr(out EncoreAudioMgrComp audioLose1))
                    {
                        audioLose1.TryPlay("fx_lose_1", true, 1f, 1f);
                    }
                    
                    SDK_VibrationMgrComp.Shake(SDK_VibrationMgrComp.EHapticTypes.Failure);

                    // Clearing isLastWin here means a GameStart straight from this state builds
                    // the next level as after a loss.
                    lastState = EGameState.GameLose_1;
                    isLastWin = false;
                    var gameLoseUIPop = new AllDelegate.GameEndUIPop()
                    {
                        currentLevel = Game.SingletonMgrComp.m_playerDt.currentLevel,
                        isWin = false,
                        is2ndLose = false
                    };
                    Game.delegateMgr.Fire(gameLoseUIPop);
                    break;
                case EGameState.GameLose_2:
                    if (Game.GetMgr(out EncoreAudioMgrComp audioLose2))
                    {
                        audioLose2.TryPlay("fx_lose_1", true, 1f, 1f);
                    }
                    SDK_VibrationMgrComp.Shake(SDK_VibrationMgrComp.EHapticTypes.Failure);

                    // Same sound, haptic and bookkeeping as GameLose_1; only is2ndLose differs in
                    // the popup message.
                    lastState = EGameState.GameLose_1;
                    isLastWin = false;
                    var gameLoseUIPop2 = new AllDelegate.GameEndUIPop()
                    {
                        currentLevel = Game.SingletonMgrComp.m_playerDt.currentLevel,
                        isWin = false,
                        is2ndLose = true
                    };
                    Game.delegateMgr.Fire(gameLoseUIPop2);
                    break;
                case EGameState.GameEnd:
                    lastState = EGameState.GameEnd;

                    // Hides the score slider before the result popup is fired.
                    UI_ScoreSlider.instance.gameObject.SetActive(false);

                    // is2ndLose is set true in this popup whether the round was won or not; isWin
                    // comes from isToWin.
                    var gameWinUIPop = new AllDelegate.GameEndUIPop()
                    {
                        currentLevel = Game.SingletonMgrComp.m_playerDt.currentLevel,
                        isWin = isToWin,
                        is2ndLose = true
                    };

                    Game.delegateMgr.Fire(gameWinUIPop);

                    if (isToWin)
                    {
                        // Win order: LevelPassPlus, sound, analytics, success haptic, then
                        // PlayerDt_LevelUp, so the logged player data is read before
                        // PlayerDt_LevelUp runs.
                        Game.SingletonMgrComp.LevelPassPlus();
                        if (Game.GetMgr(out EncoreAudioMgrComp audioWin))
                        {
                            audioWin.TryPlay("fx_win", true, 1f, 1f);
                        }

                        if (Game.GetMgr(out SDK_FaceBookComponent fbWin))
                        {
                            fbWin.LogAppEvent("fb_mobile_level_end", null,
                                ("fb_lvl_level", Game.SingletonMgrComp.m_playerDt.currentLevel),
                                ("fb_lvl_showlevel", Game.SingletonMgrComp.m_playerDt.showLevel),
                                ("fb_end_state", EGameEnd.胜利.ToString()),
                                ("fb_player_tier_score", MathfHelper.NumFormat(Game.SingletonMgrComp.currentLevelDt.score, 1f, 10)),
                                ("fb_player_tier", Game.SingletonMgrComp.currentLevelDt.compTier),

                                ("fb_level_single_time_section", Game.SingletonMgrComp.levelGameTimeFormat),
                                ("fb_level_single_tried_section", Game.SingletonMgrComp.singleLevelTryiedTimes),
                                ("fb_level_tried_totally", Game.SingletonMgrComp.levelTried),
                                ("fb_level_passed_totally", Game.SingletonMgrComp.levelPassed),
                                ("fb_level_pass_percent_section", Game.SingletonMgrComp.levelPassedPercent),
                                ("fb_total_time_section", Game.SingletonMgrComp.totalGameTimeFormat));
                        }

                        SDK_VibrationMgrComp.Shake(SDK_VibrationMgrComp.EHapticTypes.Success);
                        Game.SingletonMgrComp.PlayerDt_LevelUp();

                        // A won round makes the next NewGaming pass true to LevelDt_NewLevel and
                        // to GameStartNew.
                        isLastWin = true;
                    }
                    else
                    {
                        // Reaching GameEnd without isToWin counts as a loss: failure sound and
                        // haptic, and the analytics end state uses a different EGameEnd value.
                        if (Game.GetMgr(out EncoreAudioMgrComp audioScoreShort))
                        {
                            audioScoreShort.TryPlay("fx_lose_1", true, 1f, 1f);
                        }
                        
                        if (Game.GetMgr(out SDK_FaceBookComponent fbScoreShort))
                        {
                            fbScoreShort.LogAppEvent("fb_mobile_level_end", null,
                                ("fb_lvl_level", Game.SingletonMgrComp.m_playerDt.currentLevel),
                                ("fb_lvl_showlevel", Game.SingletonMgrComp.m_playerDt.showLevel),
                                ("fb_end_state", EGameEnd.分数不足失败.ToString()),
                                ("fb_player_tier_score", MathfHelper.NumFormat(Game.SingletonMgrComp.currentLevelDt.score, 1f, 10)),
                                ("fb_player_tier", Game.SingletonMgrComp.currentLevelDt.compTier),

                                ("fb_level_single_time_section", Game.SingletonMgrComp.levelGameTimeFormat),
                                ("fb_level_single_tried_section", Game.SingletonMgrComp.singleLevelTryiedTimes),
                                ("fb_level_tried_totally", Game.SingletonMgrComp.levelTried),
                                ("fb_level_passed_totally", Game.SingletonMgrComp.levelPassed),
                                ("fb_level_pass_percent_section", Game.SingletonMgrComp.levelPassedPercent),
                                ("fb_total_time_section", Game.SingletonMgrComp.totalGameTimeFormat));
                        }
                        
                        SDK_VibrationMgrComp.Shake(SDK_VibrationMgrComp.EHapticTypes.Failure);

                        isLastWin = false;

                    }
                    break;
                case EGameState._AppPlay:
                    break;
            }
        }




        /// <summary>
        /// Public way to move the state machine; it awaits fsm.TryFireAsync with the trigger, and
        /// the constructor's Permit calls decide which triggers each state accepts.
        /// </summary>
        public async UniTask TryFire(Trigger trigger)
        {
            await fsm.TryFireAsync(trigger);
        }
    }
}

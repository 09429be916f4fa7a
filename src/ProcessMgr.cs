/*
 * Runs the game's session flow as a MyFsm state machine configured in Awake, with states for
 * entry, main menu, new play, revived play, first and second loss, and end. Other code moves it
 * through TryFire. Each state's entry action, OnEnter, awaits DelegateMgr events such as
 * BeforeGameStart or GameEnd. Its activate action, OnActivate, fires UI events like GameStartNew
 * and GameEndUIPop without awaiting them, and adds loss sound and haptics. Manager references are
 * cached in Awake after the base class registers this instance with Game. The public isToWin flag
 * is only read here, when GameEnd activates.
 */
using System;
using Sirenix.OdinInspector;
using UniRx.Async;
using UnityEngine;
using Stateless;

namespace ETModel
{
    public class ProcessMgr : MonoMgr<ProcessMgr>
    {
        /// <summary>
        /// _Any = -1 is passed to MyFsm as its any-state value. GameLose_1 still permits Revive;
        /// GameLose_2 follows a loss during revived play and does not.
        /// </summary>
        public enum EGameState
        {
            _Any = -1,
            GameEntry,
            MainMenu,
            GameLose_1, // this is 1st time Lose 
            GameLose_2,// this is 2st time Lose  
            GameEnd,
            NewGaming,
            ReviveGameing,
        }

        /// <summary>
        /// Default = -1 is never permitted by any state configured in Awake.
        /// </summary>
        public enum Trigger
        {
            Default = -1,
            MainMenu,
            GameStart,
            Revive,
            GameLose,
            GameWin,
        }

        /// <summary>
        /// Set on loss and end states by both OnEnter and OnActivate; both loss states store
        /// GameLose_1 here.
        /// </summary>
        public EGameState lastState;

        public MyFsm<EGameState, Trigger> fsm;

        DelegateMgr delegateMgr;
        CommonMgr commonMgr;
        AnalyserMgr analyserMgr;
        EncoreAudioMgrComp audioMgr;

        /// <summary>
        /// Inspector view of the state; before Awake builds fsm it reports MainMenu, although the
        /// configured starting state is GameEntry.
        /// </summary>
        [ShowInInspector]
        public EGameState fsmState
        {
            get
            {
                if (fsm != null)
                    return fsm.State;
                else
                    return EGameState.MainMenu;
            }
        }

        public bool IsInGaming
        {
            get
            {
                // True in either play state. IsProcessState reads fsm.State directly, so unlike
                // fsmState this throws if fsm is still null.
                return IsProcessState(EGameState.ReviveGameing) | IsProcessState(EGameState.NewGaming);
            }
        }

        public bool isToWin;
        bool isLastWin;// for update LevelItem sign


        protected override void Awake()
        {
            base.Awake();
            // Starts in GameEntry with immediate firing. GameEntry permits only MainMenu, so the
            // first trigger that moves the machine has to be MainMenu.
            fsm = new MyFsm<EGameState, Trigger>(EGameState._Any, EGameState.GameEntry, FiringMode.Immediate);

            fsm.Configure(EGameState.GameEntry)
                .Permit(Trigger.MainMenu, EGameState.MainMenu)
                .OnActivateAsync(OnActivate);

            fsm.Configure(EGameState.MainMenu)
                .Permit(Trigger.GameStart, EGameState.NewGaming)
                .OnActivateAsync(OnActivate);

            fsm.Configure(EGameState.NewGaming)
                .Permit(Trigger.GameLose, EGameState.GameLose_1)
                .Permit(Trigger.GameWin, EGameState.GameEnd)
                .Permit(Trigger.MainMenu, EGameState.MainMenu)
                .OnEntryAsync(OnEnter)
                .OnActivateAsync(OnActivate);

            // ReviveGameing is reachable only from GameLose_1 through Revive, and a loss here goes
            // to GameLose_2, which has no Revive. The path is NewGaming, then GameLose_1, then
            // ReviveGameing, then GameLose_2, so a run gets one revive.
            fsm.Configure(EGameState.ReviveGameing)
                .Permit(Trigger.GameLose, EGameState.GameLose_2)
                .Permit(Trigger.GameWin, EGameState.GameEnd)
                .Permit(Trigger.MainMenu, EGameState.MainMenu)
                .OnEntryAsync(OnEnter)
                .OnActivateAsync(OnActivate);

            fsm.Configure(EGameState.GameEnd)
                .Permit(Trigger.GameStart, EGameState.NewGaming)
                .Permit(Trigger.MainMenu, EGameState.MainMenu)
                .OnEntryAsync(OnEnter)
                .OnActivateAsync(OnActivate);

            fsm.Configure(EGameState.GameLose_1)
                .Permit(Trigger.GameStart, EGameState.NewGaming)
                .Permit(Trigger.MainMenu, EGameState.MainMenu)
                .Permit(Trigger.Revive, EGameState.ReviveGameing)
                .OnEntryAsync(OnEnter)
                .OnActivateAsync(OnActivate);

            fsm.Configure(EGameState.GameLose_2)
                .Permit(Trigger.GameStart, EGameState.NewGaming)
                .Permit(Trigger.MainMenu, EGameState.MainMenu)
                .OnEntryAsync(OnEnter)
                .OnActivateAsync(OnActivate);


            // Looked up after configuration and used by the handlers, although some branches call
            // Game.GetMgr again instead of using these fields.
            delegateMgr = Game.GetMgr<DelegateMgr>();
            commonMgr = Game.GetMgr<CommonMgr>();
            analyserMgr = Game.GetMgr<AnalyserMgr>();
            audioMgr = Game.GetMgr<EncoreAudioMgrComp>();
        }

        void OnApplicationPause(bool pause)
        {
        }

        /// <summary>
        /// Shared entry action that branches on the state just entered. Losses await GameEnd with
        /// isToSettle false, and only the second loss sets is2ndLose. GameEnd awaits it with
        /// isToSettle true.
        /// </summary>
        async UniTask OnEnter()
        {
            Log.Test($"Fsm OnEnter: {fsm.State}");
            switch (fsm.State)
            {
                case EGameState.NewGaming:
                    // Yields one frame, awaits every BeforeGameStart handler, then waits one more
                    // frame before the entry completes.
                    await OnDelayedEnter(1);

                    await delegateMgr.FireAsync(new AllDelegate.BeforeGameStart());

                    await UniTask.DelayFrame(1);
                    break;

                case EGameState.ReviveGameing:
                    await OnDelayedEnter(1);
                    break;
                case EGameState.GameLose_1:
                    lastState = EGameState.GameLose_1;
                    var end = new AllDelegate.GameEnd() { currentLevel = commonMgr.m_playerDt.currentLevel, isToSettle = false, is2ndLose = false };
                    await delegateMgr.FireAsync(end);
                    break;
                case EGameState.GameLose_2:
                    lastState = EGameState.GameLose_1;
                    var end2 = new AllDelegate.GameEnd() { currentLevel = commonMgr.m_playerDt.currentLevel, isToSettle = false, is2ndLose = true };
                    await Game.GetMgr<DelegateMgr>().FireAsync(end2);
                    break;
                case EGameState.GameEnd:
                    lastState = EGameState.GameEnd;
                    var endx = new AllDelegate.GameEnd() { currentLevel = Game.GetMgr<CommonMgr>().m_playerDt.currentLevel, isToSettle = true };
                    await Game.GetMgr<DelegateMgr>().FireAsync(endx);
                    break;
                default:
                    break;
            }
        }

        public bool IsProcessState(EGameState state)
        {
            return fsm.State == state;
        }

        /// <summary>
        /// A frame count of 1 or less yields once; larger counts wait frame - 1 frames, so 3 waits
        /// 2. Every caller here passes 1.
        /// </summary>
        async UniTask OnDelayedEnter(int frame)
        {
            if (frame <= 1)
                await UniTask.Yield();
            else await UniTask.DelayFrame(frame - 1);

        }

        /// <summary>
        /// Activate action for every configured state. Events here are fired synchronously and not
        /// awaited, and MainMenu and GameEntry are handled here but not in OnEnter.
        /// </summary>
        async UniTask OnActivate()
        {
            Log.Test($"Fsm OnActivate: {fsm.State}");

            switch (fsm.State)
            {
                case ProcessMgr.EGameState.MainMenu:

                    var main = new AllDelegate.GameMainMenu();
                    delegateMgr.Fire(main);
                    break;

                case EGameState.NewGaming:

                    // lastIsWin comes from isLastWin, which the loss branches below clear and the
                    // end branch sets from isToWin.
                    var after = new AllDelegate.GameStartNew() { lastIsWin = isLastWin, currentLevel = commonMgr.m_playerDt.currentLevel };
                    delegateMgr.Fire(after);

                    break;
                case EGameState.ReviveGameing:

                    var rev = new AllDelegate.GameStartRevive();
                    delegateMgr.Fire(rev);
                    break;

                case EGameState.GameLose_1:

                    // Shake can still do nothing: Sdk_VibrationMgr skips it on low fps, when the
                    // player setting is off, or during its cooldown.
                    audioMgr.TryPlay("fx_lose_1");
                    Game.GetMgr<Sdk_VibrationMgr>()
                        .Shake(Sdk_VibrationMgr.EHapticTypes.Failure);

                    lastState = EGameState.GameLose_1;
                    isLastWin = false;
                    var endPop = new AllDelegate.GameEndUIPop()
                    {
                        currentLevel = commonMgr.m_playerDt.currentLevel,
                        isWin = false,
                        is2ndLose = false
                    };
                    delegateMgr.Fire(endPop);

                    break;
                case EGameState.GameLose_2:

                    audioMgr.TryPlay("fx_lose_1");
                    Game.GetMgr<Sdk_VibrationMgr>()
                        .Shake(Sdk_VibrationMgr.EHapticTypes.Failure);

                    lastState = EGameState.GameLose_1;
                    isLastWin = false;
                    var endPop2 = new AllDelegate.GameEndUIPop()
                    {
                        currentLevel = commonMgr.m_playerDt.currentLevel,
                        isWin = false,
                        is2ndLose = true
                    };
                    delegateMgr.Fire(endPop2);


                    break;

                case EGameState.GameEnd:
                    lastState = EGameState.GameEnd;
                    // isToWin has to be set before GameWin is fired, because it is read only at
                    // this point.
                    isLastWin = isToWin;

                    var endPop3 = new AllDelegate.GameEndUIPop()
                    {
                        currentLevel = commonMgr.m_playerDt.currentLevel,
                        isWin = isToWin,
                        is2ndLose = true
                    };
                    delegateMgr.Fire(endPop3);

                    break;
                case EGameState.GameEntry:

                    break;
                default:

                    break;
            }
        }

        /// <summary>
        /// Forwards the trigger to MyFsm.TryFireAsync; how a trigger the current state does not
        /// permit is handled is up to MyFsm.
        /// </summary>
        public UniTask TryFire(Trigger trigger)
        {
            return fsm.TryFireAsync(trigger);
        }

    }
}

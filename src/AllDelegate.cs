/*
 * Payload structs and static delegates that describe game events. Each struct carries the data for
 * one event, such as the level number or whether the last game was won. Game fires
 * GamePauseOrFocus through delegateMgr from Unity's pause and focus callbacks. The string
 * constants are event keys.
 */
using System;
using ETModel;

namespace ETModel
{
    public class AllDelegate
    {
        /// <summary>
        /// Carries the new score value for a score-change event.
        /// </summary>
        public struct Level_ChangeScore
        {
            public int score;
        }

      
      
        public struct Level_ChangeExp
        {
            public float value;
        }

       
        public struct Level_ChangeCompTier
        {
            public int compTier;
        }

        /// <summary>
        /// A static multicast delegate: subscribers add with += and the invoker calls every one in
        /// order.
        /// </summary>
        public static Action<Level_ChangeCompTier> LevelChangeCompTier;

        /// <summary>
        /// Sent before a round starts, with the last result and the level about to be played.
        /// </summary>
        public struct BeforeGameStart
        {
            public bool lastIsWin;
            public int currentLevel;

            public bool isCurrentLevelRnd;//无限
        }     

        public struct GameEntry
        {
            public int currentLevel;
            public bool isCurrentLevelRnd;//无限
        }    

        public struct  GameStartNew
        {
            public int currentLevel;

            public bool lastIsWin;
        }

        public struct GameStartRevive
        {
            public UnityEngine.Vector3 positon;

        }

        /// <summary>
        /// is2ndLose and isToSettle are plain flags; nothing in this struct ties them together.
        /// </summary>
        public struct GameEnd
        {
            public int currentLevel; 

            public bool is2ndLose;
            public bool isToSettle;
        }
        public struct GameEndUIPop
        {
            public int currentLevel;
            public bool isWin;
            public bool is2ndLose;
        }    
       


        /// <param name="isPause">是否暂停状态</param>
        /// <param name="fromPause">区分失去焦点：暂停 == true | 全局加载 == false</param>
        public struct GamePauseOrFocus
        {
            /// <summary>
            /// Game sets this from the pause flag in OnApplicationPause, or from the inverse of
            /// focus in OnApplicationFocus, so losing focus also reads as paused.
            /// </summary>
            public bool isPause;
            public bool fromPause;
        }

       
       
        public struct Level_LoseGenerate
        {
            public bool isStart;
        }

    

       

        public struct PreviewDance
        {
            public bool isEnter;
        }

        public struct GameMainMenu
        {
        }

        public static Action OnGameManu;

        /// <summary>
        /// 尝试变色
        /// </summary>
        public static Action TryColorChange;
        public static Action OnShakePhone;

        public static Action Update;


        /// <summary>
        /// Each constant holds its own identifier as text through nameof, so renaming a constant
        /// also changes the key string it carries.
        /// </summary>
        public const string RemoveAds = nameof(RemoveAds);
        public const string Interstital_Show = nameof(Interstital_Show);
        public const string Reward_Show = nameof(Reward_Show);
        public const string Rewared_Load = nameof(Rewared_Load);
    }



}

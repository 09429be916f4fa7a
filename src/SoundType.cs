/*
 * Collects sound and music keys as string constants whose values match their names, so callers
 * refer to clips without repeating raw strings.
 */
namespace ETModel
{
    public static class SoundType
    {
        public const string Sound_MagicBallHit = "Sound_MagicBallHit";
        public const string Sound_CollideHit = "Sound_CollideHit";

        /// <summary>
        /// Background music keys, kept apart from the effect keys above.
        /// </summary>
        public const string MusicBg = "MusicBg";
        public const string MusicMenuBg = "MusicMenuBg";

        public const string EnegySliderSound = "EnegySliderSound";
        public const string UI_Normal = "UI_Normal";

        /// <summary> 游戏失败音效 </summary>
        public const string GameLose = "GameLose";
        /// <summary> 游戏胜利音效 </summary>
        public const string GameWin = "GameWin";

        /// <summary> 开箱得到星星音效 </summary>
        public const string GetStars = "GetStars";
        public const string NotGetStars = "NotGetStars";
    }
}

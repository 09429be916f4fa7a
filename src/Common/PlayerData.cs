using System;

namespace ETModel.Common
{
    /// <summary>
    /// The saved player state. The first run starts from a clone of the PlayerData config row.
    /// </summary>
    [Serializable]
    public class PlayerData : IConfig
    {
        public long id;
        public long Id { get => id; set => id = value; }

        public int currentLevel = 1;
        public int showLevel = 1;
        public int maxLevel = 1;
        /// <summary>
        /// Counts the random levels played past the level cap; 0 below it.
        /// </summary>
        public int rndLevel;

        public bool isAudioOn = true;
        /// <summary>
        /// isShakeOn is the older vibration manager's switch, isShakeOn2 the Encore one's.
        /// </summary>
        public bool isShakeOn = true;
        public bool isShakeOn2 = true;
        public bool isRemoveAds;

        public override string ToString()
        {
            return $"PlayerData(level {currentLevel}, show {showLevel}, max {maxLevel}, rnd {rndLevel}, audio {isAudioOn}, shake {isShakeOn}/{isShakeOn2}, removeAds {isRemoveAds})";
        }
    }
}

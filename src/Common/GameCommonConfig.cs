using System;

namespace ETModel.Common
{
    /// <summary>
    /// Game-wide settings: level cap, road width, and the distances at which blocks and world UI
    /// are switched on or removed.
    /// </summary>
    [Serializable]
    public class GameCommonConfig : IConfig
    {
        public long id;
        public long Id { get => id; set => id = value; }

        public int curMaxLevel;
        public int animTriggerDis;
        public float endCollectSpeed;
        public float roadWidth;
        public float blockEnableDistance;
        public float blockRemoveDistance;
        public float blockRemoveYCoord;
        public float uiEnableDistance;
        public float uiRemoveDistance;
    }
}

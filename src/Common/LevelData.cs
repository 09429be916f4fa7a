using System;

namespace ETModel.Common
{
    /// <summary>
    /// State of the level being played: tier, experience, growth and score.
    /// </summary>
    [Serializable]
    public class LevelData
    {
        /// <summary>
        /// Composite tier, from 1; an index into the composite config table.
        /// </summary>
        public int compTier;
        public int exp;
        /// <summary>
        /// Growth of the ball, 0 at the base size; tweened.
        /// </summary>
        public float expansion;
        public int score;
    }
}

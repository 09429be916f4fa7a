using System;

namespace ETModel.Common
{
    /// <summary>
    /// One composite tier: the experience needed to reach the next tier, and the score a block of
    /// this tier supplies.
    /// </summary>
    [Serializable]
    public class CompositeConfig : IConfig
    {
        public long id;
        public long Id { get => id; set => id = value; }

        public int tier;
        public int need;
        public int supply;
    }
}

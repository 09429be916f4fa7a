using System;

namespace ETModel.Common
{
    /// <summary>
    /// How many dances, skins and end effects the skin shop offers.
    /// </summary>
    [Serializable]
    public class SkinData : IConfig
    {
        public long id;
        public long Id { get => id; set => id = value; }

        public int danceCount;
        public int skinCount;
        public int endCount;
    }
}

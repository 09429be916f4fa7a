using System;

namespace ETModel.Common
{
    /// <summary>
    /// A level's six course fragments, each a list of "&lt;LevelFragType number&gt;-&lt;level&gt;"
    /// choices, and its score target. Ids run from 0 and index the level table.
    /// </summary>
    [Serializable]
    public class LevelConfig : IConfig
    {
        public long id;
        public long Id { get => id; set => id = value; }

        public string[] fragment_1;
        public string[] fragment_2;
        public string[] fragment_3;
        public string[] fragment_4;
        public string[] fragment_5;
        public string[] fragment_6;
        public int scoreNeed;
    }
}

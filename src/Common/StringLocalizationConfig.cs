using System;

namespace ETModel.Common
{
    /// <summary>
    /// One localized string: its key, numeric key id, and the Chinese and English texts.
    /// </summary>
    [Serializable]
    public class StringLocalizationConfig : IConfig
    {
        public long id;
        public long Id { get => id; set => id = value; }

        public string key;
        public uint keyID;
        public string cn;
        public string en;
    }
}

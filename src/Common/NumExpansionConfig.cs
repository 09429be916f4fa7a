using System;

namespace ETModel.Common
{
    /// <summary>
    /// Growth curve: expansion = Root(exp / expansionBase, expansionRoot), and every size value is
    /// init * (1 + expan * expansion).
    /// </summary>
    [Serializable]
    public class NumExpansionConfig : IConfig
    {
        public long id;
        public long Id { get => id; set => id = value; }

        public int expansionBase;
        public float expansionRoot;
        public float scaleInit;
        public float scaleExpan;
        public float camInit;
        public float camExpan;
        public float limitInit;
        public float limitExpan;
        public float pDisInit;
        public float pDisExpan;
        public float compDisInit;
        public float compDisExpan;
    }
}

using System;

namespace ETModel.Encore
{
    /// <summary>
    /// One failed run's path: the sampled positions (about 0.5 s apart) split into axes.
    /// </summary>
    [Serializable]
    public class EncoreRecordData
    {
        public int level;
        public float[] x;
        public float[] y;
        public float[] z;
    }
}

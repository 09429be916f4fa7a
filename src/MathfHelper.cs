using System;

namespace ETModel
{
    public static class MathfHelper
    {
        /// <summary>
        /// The n-th root of value, value^(1/n).
        /// </summary>
        public static float Root(float value, float n)
        {
            return (float)Math.Pow(value, 1.0 / n);
        }

        /// <summary>
        /// value*scale rounded down to a multiple of section, e.g. (0.75, 100, 10) gives 70.
        /// </summary>
        public static int NumFormat(float value, float scale, int section)
        {
            section = Math.Max(1, section);
            return (int)Math.Floor(value * scale / section) * section;
        }
    }
}

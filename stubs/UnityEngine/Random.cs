// Stand-in for UnityEngine's Random (engine replaced; xorshift128 with a fixed seed, deterministic).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static uint s0, s1, s2, s3;
        /// <summary>
        /// Always seeded with 0 here, so every run repeats; Unity seeds differently on each launch.
        /// </summary>
        static Random() => InitState(0);
        public static void InitState(int seed)
        {
            s0 = (uint)seed; s1 = s0 * 1812433253u + 1; s2 = s1 * 1812433253u + 1; s3 = s2 * 1812433253u + 1;
        }
        static uint Next() { uint t = s0 ^ (s0 << 11); s0 = s1; s1 = s2; s2 = s3; return s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8); }
        public static float value => (Next() & 0x7FFFFF) / 8388607f;
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (max < min) return (int)(max + 1 + Next() % ((long)min - max));
            return (int)(min + Next() % ((long)max - min));
        }
    }
}

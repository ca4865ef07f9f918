// Stand-in for Unity's UnityEngine.Random (engine, not rebuilt): a seeded xorshift128 generator; InitState(seed) repeats the sequence.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static uint s0, s1, s2, s3;
        private static bool seeded;

        public static void InitState(int seed)
        {
            // expand the seed the way Unity does (Mersenne-style multiplier), never all zeros
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
            if ((s0 | s1 | s2 | s3) == 0) s3 = 1;
            seeded = true;
        }

        private static void EnsureSeeded()
        {
            if (!seeded) InitState(Environment.TickCount ^ Guid.NewGuid().GetHashCode());
        }

        private static uint NextUInt()
        {
            EnsureSeeded();
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        /// <summary>Float in [0, 1] inclusive, as Unity.</summary>
        public static float value { get { return (NextUInt() & 0x7FFFFF) / 8388607f; } }

        /// <summary>Float in [min, max] inclusive.</summary>
        public static float Range(float min, float max)
        {
            float t = value;
            return min + (max - min) * t;
        }

        /// <summary>Int in [min, max), max excluded; returns min when max &lt;= min.</summary>
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            uint span = (uint)(max - min);
            return min + (int)(NextUInt() % span);
        }
    }
}

// Stand-in for Unity's Random: seedable xorshift128 generator with Unity's ranges.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static uint s_X;
        private static uint s_Y;
        private static uint s_Z;
        private static uint s_W;

        static Random()
        {
            InitState(Environment.TickCount);
        }

        public static void InitState(int seed)
        {
            s_X = (uint)seed;
            s_Y = s_X * 1812433253u + 1u;
            s_Z = s_Y * 1812433253u + 1u;
            s_W = s_Z * 1812433253u + 1u;
        }

        private static uint Next()
        {
            uint t = s_X ^ (s_X << 11);
            s_X = s_Y;
            s_Y = s_Z;
            s_Z = s_W;
            s_W = (s_W ^ (s_W >> 19)) ^ (t ^ (t >> 8));
            return s_W;
        }

        // In 0..1, both ends included.
        public static float value => (Next() & 0x007FFFFF) * (1f / 8388607f);

        // In min..max, both ends included.
        public static float Range(float min, float max)
        {
            float t = value;
            return min * t + (1f - t) * max;
        }

        // In min..max-1 (max excluded); min when min == max; for min > max, in max+1..min.
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return (int)(min + Next() % (uint)(max - min));
            }
            if (min > max)
            {
                return (int)(min - Next() % (uint)(min - max));
            }
            return min;
        }

        // Uniform over the ball of radius 1.
        public static Vector3 insideUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = Range(0f, 2f * Mathf.PI);
                float radius = (float)Math.Sqrt(1f - z * z);
                Vector3 onSphere = new Vector3(radius * (float)Math.Cos(angle), radius * (float)Math.Sin(angle), z);
                return onSphere * (float)Math.Pow(value, 1.0 / 3.0);
            }
        }
    }
}

// Stand-in for UnityEngine's Random (plain .NET maths, no engine).
namespace UnityEngine
{
    // Unity's generator: xorshift128, seeded as Unity seeds it. The start seed is fixed (0) so runs repeat;
    // call InitState to vary it.
    public static class Random
    {
        private static uint s_x, s_y, s_z, s_w;
        private static int s_seed;

        static Random()
        {
            InitState(0);
        }

        public static int seed
        {
            get { return s_seed; }
            set { InitState(value); }
        }

        public static void InitState(int seed)
        {
            s_seed = seed;
            s_x = (uint)seed;
            s_y = s_x * 1812433253u + 1u;
            s_z = s_y * 1812433253u + 1u;
            s_w = s_z * 1812433253u + 1u;
        }

        private static uint Next()
        {
            uint t = s_x ^ (s_x << 11);
            s_x = s_y;
            s_y = s_z;
            s_z = s_w;
            s_w = (s_w ^ (s_w >> 19)) ^ (t ^ (t >> 8));
            return s_w;
        }

        // In [0, 1], both ends included.
        public static float value
        {
            get { return (Next() & 0x007FFFFFu) * (1f / 8388607f); }
        }

        // In [min, max], both ends included.
        public static float Range(float min, float max)
        {
            float t = value;
            return min * t + (1f - t) * max;
        }

        // In [min, max), max excluded; min when they are equal.
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return (int)(Next() % (uint)(max - min)) + min;
            }
            if (min > max)
            {
                return min - (int)(Next() % (uint)(min - max));
            }
            return min;
        }
    }
}

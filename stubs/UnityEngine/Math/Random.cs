// Stand-in for Unity's Random: deterministic pseudo-random numbers (seed 0 by default).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static int s_Seed;
        /// <summary>
        /// The generator is always seeded with 0 here, so every run gives the same numbers; Unity
        /// seeds its generator differently on each start.
        /// </summary>
        static System.Random s_Rng = new System.Random(0);

        // In [0,1], inclusive.
        public static float value => (float)(s_Rng.Next(0, 16777217) / 16777216.0);

        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => min >= max ? min : s_Rng.Next(min, max);

        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = value * 2f * MathF.PI, r = MathF.Sqrt(value);
                return new Vector2(MathF.Cos(a) * r, MathF.Sin(a) * r);
            }
        }

        public static Quaternion rotation
        {
            get
            {
                float u1 = value, a = value * 2f * MathF.PI, b = value * 2f * MathF.PI;
                float s1 = MathF.Sqrt(1f - u1), s2 = MathF.Sqrt(u1);
                return new Quaternion(s1 * MathF.Sin(a), s1 * MathF.Cos(a), s2 * MathF.Sin(b), s2 * MathF.Cos(b));
            }
        }
    }
}

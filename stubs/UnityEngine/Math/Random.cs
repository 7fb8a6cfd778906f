// Stand-in for UnityEngine's Random (math only).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_rng = new System.Random();
        static int s_seed;

        // Engine hook: tests and the host reseed between runs.
        internal static void Reset(int seed = 0) => InitState(seed);

        /// <summary>
        /// Seeds System.Random, so a given seed yields other numbers than in Unity, whose generator
        /// is Xorshift 128.
        /// </summary>
        public static void InitState(int seed)
        {
            s_seed = seed;
            s_rng = new System.Random(seed);
        }

        [Obsolete("Deprecated. Use InitState() function or Random.state property instead.")]
        public static int seed
        {
            get => s_seed;
            set => InitState(value);
        }

        // [0, 1] inclusive at both ends, like Unity.
        public static float value => s_rng.Next(0, 16777217) / 16777216f;

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (maxExclusive > minInclusive) return (int)(minInclusive + (long)(s_rng.NextDouble() * ((long)maxExclusive - minInclusive)));
            return (int)(minInclusive - (long)(s_rng.NextDouble() * ((long)minInclusive - maxExclusive)));
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = s_rng.NextDouble() * 2.0 * Math.PI;
                double r = Math.Sqrt(s_rng.NextDouble());
                return new Vector2((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)));
            }
        }

        public static Quaternion rotationUniform
        {
            get
            {
                double u1 = s_rng.NextDouble(), u2 = s_rng.NextDouble() * 2.0 * Math.PI, u3 = s_rng.NextDouble() * 2.0 * Math.PI;
                double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }

        /// <summary>
        /// Same as rotationUniform here; Unity's rotation is faster but not uniform.
        /// </summary>
        public static Quaternion rotation => rotationUniform;
    }
}

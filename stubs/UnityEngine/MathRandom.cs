// Stand-in for UnityEngine.Random, backed by System.Random so seeded runs repeat (Unity is not available here).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Backed by System.Random, so a given seed yields a different sequence from Unity's generator;
    /// insideUnitSphere and onUnitSphere are absent.
    /// </summary>
    public static class Random
    {
        static System.Random s_rng = new System.Random();

        public static void InitState(int seed) { s_rng = new System.Random(seed); }

        // Uniform in [0, 1], both ends inclusive as in Unity.
        public static float value => s_rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return (int)s_rng.NextInt64(minInclusive, maxExclusive);
            if (minInclusive > maxExclusive) return (int)(minInclusive - s_rng.NextInt64(0, (long)minInclusive - maxExclusive));
            return minInclusive;
        }

        public static Quaternion rotation
        {
            get
            {
                double u1 = s_rng.NextDouble(), u2 = s_rng.NextDouble() * 2.0 * Math.PI, u3 = s_rng.NextDouble() * 2.0 * Math.PI;
                double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }
    }
}

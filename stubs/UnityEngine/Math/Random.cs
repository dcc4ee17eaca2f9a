// Stand-in for the Unity engine (UnityEngine): Random, the engine's shared random number source.
namespace UnityEngine
{
    public static partial class Random
    {
        static readonly System.Random rng = new System.Random();

        // In [0, 1], both ends included, as Unity's value is.
        public static float value => rng.NextInt64(0, (1L << 24) + 1) / (float)(1 << 24);

        // Both ends included; the ends are swapped when min > max.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        // max is excluded; min is returned when they are equal; when min > max the result is in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive) return (int)rng.NextInt64(minInclusive, maxExclusive);
            return (int)rng.NextInt64((long)maxExclusive + 1, (long)minInclusive + 1);
        }
    }
}

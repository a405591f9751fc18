// Stand-in for the Unity engine (UnityEngine.Random): a seedable System.Random, deterministic.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Random = new System.Random(0);

        public static void InitState(int seed) { s_Random = new System.Random(seed); }

        // Inclusive range for floats, as Unity.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (float)s_Random.NextDouble() * (maxInclusive - minInclusive);
        }

        // Max exclusive for ints (min when max <= min), as Unity.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive) return minInclusive;
            return s_Random.Next(minInclusive, maxExclusive);
        }

        public static float value { get { return (float)s_Random.NextDouble(); } }
    }
}

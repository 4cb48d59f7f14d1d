// Stand-in for UnityEngine.Random (Unity engine): only the members the game's code calls, backed by System.Random.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();
        static readonly object gate = new object();

        // Re-seeds the generator, so a test can make the draws repeat.
        public static void InitState(int seed)
        {
            lock (gate) rng = new System.Random(seed);
        }

        // Max exclusive; returns min when max == min; swaps the bounds when min > max.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            lock (gate)
            {
                if (minInclusive < maxExclusive) return rng.Next(minInclusive, maxExclusive);
                return rng.Next(maxExclusive + 1, minInclusive + 1);
            }
        }

        // Both ends inclusive.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        // A number in [0, 1], both ends inclusive.
        public static float value
        {
            get
            {
                lock (gate) return rng.Next(0, 0x1000001) / (float)0x1000000;
            }
        }
    }
}

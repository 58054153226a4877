// Stand-in for Unity's Random static class (one shared, seedable generator).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed) => generator = new System.Random(seed);

        // Integer range: min inclusive, max exclusive; returns min when max <= min.
        public static int Range(int minInclusive, int maxExclusive)
            => maxExclusive <= minInclusive ? minInclusive : generator.Next(minInclusive, maxExclusive);

        // Float range: both ends inclusive.
        public static float Range(float minInclusive, float maxInclusive)
            => minInclusive + (maxInclusive - minInclusive) * value;

        // 0..1, both ends inclusive.
        public static float value => (float)(generator.Next(0, int.MaxValue) / (double)(int.MaxValue - 1));
    }
}

// Stand-in for UnityEngine.Random: a fixed-seed System.Random so runs repeat; Range(int) excludes max, Range(float) includes it.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random _random = new System.Random(12345);

        // A program start (Engine.Start) begins the same sequence, so runs repeat.
        public static void InitState(int seed)
        {
            _random = new System.Random(seed);
        }

        public static float value
        {
            get { return (float)(_random.Next() / (double)(int.MaxValue - 1)); }
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return (int)(min + _random.NextInt64((long)max - min));
            }
            return min > max ? (int)(max + 1 + _random.NextInt64((long)min - max)) : min;
        }
    }
}

// Stand-in for the Unity engine (UnityEngine.Random): only the members the game calls.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _random = new System.Random();

        // Whole numbers: max is excluded.
        public static int Range(int min, int max)
        {
            if (max <= min)
                return min;
            return min + _random.Next(max - min);
        }

        // Floats: max is included.
        public static float Range(float min, float max)
        {
            return min + (float)_random.NextDouble() * (max - min);
        }
    }
}

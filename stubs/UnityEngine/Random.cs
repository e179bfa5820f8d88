// Stands in for the Unity engine's UnityEngine.Random: the game's random numbers, backed by System.Random.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random s_Random = new System.Random();

        /// <summary>A value in 0..1, both ends included.</summary>
        public static float value => s_Random.Next(0x1000001) / (float)0x1000000;

        /// <summary>A value from min up to but not including max; min when max is not above min.</summary>
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            return s_Random.Next(min, max);
        }

        /// <summary>A value from min to max, both ends included.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;
    }
}

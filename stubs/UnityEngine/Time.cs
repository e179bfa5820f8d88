// Stands in for the Unity engine's Time: the frame's delta times, set by EngineHost each frame.
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>The frame's time in seconds, scaled by timeScale.</summary>
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>Scaled seconds since the first frame.</summary>
        public static float time => (float)EngineHost.s_Time;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }
}

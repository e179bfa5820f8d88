/// <summary>
/// Per-platform start-up and per-step hook. The stand-in platform has no services of its own, so
/// it only keeps the time stepped since start-up.
/// </summary>
public static class PlatformCore
{
    private static bool s_Initialized;
    private static float s_Time;

    public static void InitializeCore()
    {
        s_Initialized = true;
        s_Time = 0f;
    }

    public static void UpdateCore(float dTime)
    {
        if (s_Initialized)
        {
            s_Time += dTime;
        }
    }
}

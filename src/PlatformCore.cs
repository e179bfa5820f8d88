/// <summary>
/// Per-platform start-up and per-step hook. This platform has no services of its own, so
/// both do nothing.
/// </summary>
public static class PlatformCore
{
    public static void InitializeCore()
    {
    }

    public static void UpdateCore(float dTime)
    {
    }
}

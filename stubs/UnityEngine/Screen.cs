// Stands in for the Unity engine's Screen: a fixed landscape phone screen, since nothing is shown.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }
}

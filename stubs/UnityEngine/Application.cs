// Stands in for the Unity engine's Application: the save folder, reachability, language and Quit.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string s_PersistentDataPath;

        /// <summary>The folder named by PERSISTENT_DATA_PATH, else a folder "persistent" beside the program.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(path)) path = Path.Combine(AppContext.BaseDirectory, "persistent");
                    Directory.CreateDirectory(path);
                    s_PersistentDataPath = path;
                }
                return s_PersistentDataPath;
            }
        }

        // The in-process services are always reachable.
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        public static SystemLanguage systemLanguage => SystemLanguage.English;

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Ends EngineHost.Run's frame loop after the current frame.</summary>
        public static void Quit() => EngineHost.s_QuitRequested = true;
    }
}

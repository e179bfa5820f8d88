// Stands in for the Unity engine's Debug: Log goes to standard output, LogError to standard error.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild => false;

        public static void Log(object message) => Console.Out.WriteLine(message);

        /// <summary>Writes to standard error and counts the error in EngineHost.ErrorCount.</summary>
        public static void LogError(object message)
        {
            EngineHost.ErrorCount++;
            Console.Error.WriteLine(message);
        }
    }
}

// Stands in for the device's local-notification scheduler. Nothing is shown: each notification the
// game schedules is kept with its time for a test to read, and whether the device allows them is a
// test setting (allowed by default).
using System;
using System.Collections.Generic;

namespace Devices
{
    public static class LocalNotifications
    {
        /// <summary>One scheduled notification.</summary>
        public class Scheduled
        {
            public string Message;
            public DateTime Time;
        }

        /// <summary>Test setting: whether the user lets the game post notifications.</summary>
        public static bool Allowed = true;

        /// <summary>The notifications scheduled, in order.</summary>
        public static readonly List<Scheduled> All = new List<Scheduled>();

        public static void Schedule(string message, DateTime time)
        {
            All.Add(new Scheduled { Message = message, Time = time });
            UnityEngine.Debug.Log("Notification scheduled for " + time.ToString("u") + ": " + message);
        }
    }
}

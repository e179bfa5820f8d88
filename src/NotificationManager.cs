using System;
using System.Collections.Generic;

/// <summary>
/// Local notifications of the device. There is no device here, so it keeps whether notifications
/// are allowed and the ones scheduled; none is shown.
/// </summary>
public class NotificationManager
{
    private struct ScheduledNotification
    {
        public string mMessage;
        public DateTime mTime;
    }

    private static NotificationManager s_Instance;

    private List<ScheduledNotification> mScheduled = new List<ScheduledNotification>();

    public NotificationManager()
    {
    }

    public static NotificationManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new NotificationManager();
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// Whether the device lets the game post notifications. The stand-in device allows them.
    /// </summary>
    public bool NotificationsEnabled { get; private set; }

    public void Initialize()
    {
        NotificationsEnabled = true;
        mScheduled.Clear();
    }

    /// <summary>
    /// Schedules `message` for `time`; notifications from before are kept.
    /// </summary>
    public void SendLocalNotification(string message, DateTime time)
    {
        mScheduled.Add(new ScheduledNotification { mMessage = message, mTime = time });
    }
}

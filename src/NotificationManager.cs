using System;

/// <summary>
/// Local notifications of the device. There is no device here, so it keeps whether notifications
/// are allowed; none is scheduled or shown.
/// </summary>
public class NotificationManager
{
    private static NotificationManager s_Instance;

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
    }

    /// <summary>
    /// Schedules `message` for `time` on the device; there is none here, so nothing is kept.
    /// </summary>
    public void SendLocalNotification(string message, DateTime time)
    {
    }
}

using System;

/// <summary>
/// Local notifications of the device: whether the user allows them, and scheduling one.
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
    /// Whether the device lets the game post notifications.
    /// </summary>
    public bool NotificationsEnabled { get; private set; }

    public void Initialize()
    {
        NotificationsEnabled = Devices.LocalNotifications.Allowed;
    }

    /// <summary>
    /// Schedules `message` for `time` on the device.
    /// </summary>
    public void SendLocalNotification(string message, DateTime time)
    {
        Devices.LocalNotifications.Schedule(message, time);
    }
}

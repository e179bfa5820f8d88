using System;

/// <summary>
/// The link to a remote-controlled toy blade. There is no toy here: Connect links at once, and
/// Disconnect drops the link and raises OnDisconnect.
/// </summary>
public class RCBladeController
{
    private static RCBladeController s_Instance;

    private bool mConnected;

    public event EventHandler OnDisconnect;

    public RCBladeController()
    {
    }

    public static RCBladeController Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new RCBladeController();
            }
            return s_Instance;
        }
    }

    public void Connect()
    {
        mConnected = true;
    }

    /// <summary>
    /// Does nothing when not connected.
    /// </summary>
    public void Disconnect()
    {
        if (!mConnected)
        {
            return;
        }

        mConnected = false;
        if (OnDisconnect != null)
        {
            OnDisconnect(this, EventArgs.Empty);
        }
    }
}

using System;

/// <summary>
/// The link to a remote-controlled toy blade (through the toy link). Disconnect, or the link
/// dropping, raises OnDisconnect; the toy's avatar-attack button raises OnAvatarAttack.
/// </summary>
public class RCBladeController
{
    private static RCBladeController s_Instance;

    public event EventHandler OnDisconnect;

    public event EventHandler OnAvatarAttack;

    public RCBladeController()
    {
        Devices.ToyLink.Lost += RaiseDisconnect;
        Devices.ToyLink.AvatarAttack += () =>
        {
            if (OnAvatarAttack != null)
            {
                OnAvatarAttack(this, EventArgs.Empty);
            }
        };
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

    public bool IsConnected
    {
        get { return Devices.ToyLink.Connected; }
    }

    public void Connect()
    {
        Devices.ToyLink.Connect();
    }

    /// <summary>
    /// Does nothing when not connected.
    /// </summary>
    public void Disconnect()
    {
        if (!Devices.ToyLink.Connected)
        {
            return;
        }

        Devices.ToyLink.Disconnect();
        RaiseDisconnect();
    }

    private void RaiseDisconnect()
    {
        if (OnDisconnect != null)
        {
            OnDisconnect(this, EventArgs.Empty);
        }
    }
}

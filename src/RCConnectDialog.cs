/// <summary>
/// Connecting to the remote-controlled toy: its connect button tries the link again (the toy out of
/// range) and its back button (the device back key too) leaves for the title, through
/// RCConnectState.
/// </summary>
public class RCConnectDialog : DialogController
{
    public SnappyButton2 ConnectButton;
    public SnappyButton2 BackButton;

    public override void Enter()
    {
        base.Enter();
        ConnectButton.AddEventListener(SnappyButtonEvent.CLICK, OnConnectClick);
        BackButton.AddEventListener(SnappyButtonEvent.CLICK, OnBackClick);
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        ConnectButton.RemoveEventListener(SnappyButtonEvent.CLICK, OnConnectClick);
        BackButton.RemoveEventListener(SnappyButtonEvent.CLICK, OnBackClick);
        Exited();
    }

    public void OnConnectClick(string id)
    {
        State.Connect();
    }

    public void OnBackClick(string id)
    {
        State.GoBack();
    }

    private RCConnectState State
    {
        get { return (RCConnectState)GameStateManager.Instance.GetCurrentState(); }
    }
}

/// <summary>
/// Play with the remote-controlled toy: its disconnect button (the device back key too) ends it
/// through RCState.Disconnect.
/// </summary>
public class RCDialog : DialogController
{
    public SnappyButton2 DisconnectButton;

    public override void Enter()
    {
        base.Enter();
        DisconnectButton.AddEventListener(SnappyButtonEvent.CLICK, OnDisconnectClick);
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        DisconnectButton.RemoveEventListener(SnappyButtonEvent.CLICK, OnDisconnectClick);
        Exited();
    }

    public void OnDisconnectClick(string id)
    {
        ((RCState)GameStateManager.Instance.GetCurrentState()).Disconnect();
    }
}

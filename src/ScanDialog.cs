/// <summary>
/// The scan screen while the scanner looks for a code: its back button (the device back key too)
/// leaves through ScanState.GoBack.
/// </summary>
public class ScanDialog : DialogController
{
    public SnappyButton2 BackButton;

    public override void Enter()
    {
        base.Enter();
        BackButton.AddEventListener(SnappyButtonEvent.CLICK, OnBackClick);
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        BackButton.RemoveEventListener(SnappyButtonEvent.CLICK, OnBackClick);
        Exited();
    }

    public void OnBackClick(string id)
    {
        ((ScanState)GameStateManager.Instance.GetCurrentState()).GoBack();
    }
}

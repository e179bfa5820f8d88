/// <summary>
/// The scanned blade shown as unlocked after its first battle: its continue button (the device back
/// key too) goes on through ScanUnlockState.Continue.
/// </summary>
public class ScanUnlockDialog : DialogController
{
    public SnappyButton2 ContinueButton;

    public override void Enter()
    {
        base.Enter();
        ContinueButton.AddEventListener(SnappyButtonEvent.CLICK, OnContinueClick);
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        ContinueButton.RemoveEventListener(SnappyButtonEvent.CLICK, OnContinueClick);
        Exited();
    }

    public void OnContinueClick(string id)
    {
        ((ScanUnlockState)GameStateManager.Instance.GetCurrentState()).Continue();
    }
}

/// <summary>
/// Unlocking the blade scanned for a slot after its first battle (parameter 1 = a remote-controlled toy). Shows "ScanUnlockDialog".
/// </summary>
public class ScanUnlockState : BaseState
{
    public ScanUnlockState()
    {
    }

    public override void StartState(int parameter)
    {
        DialogManager.Instance.Show("ScanUnlockDialog", null, parameter);
        UIManager.Instance.FadeIn(true, true, 0.25F, null);
    }

    public override void EndState()
    {
        DialogManager.Instance.Hide("ScanUnlockDialog", null);
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        // The next state is switched in while the screen is covered, then faded back in.
        UIManager.Instance.FadeOut(true, true, 0.25F, new UIManager.FadeCompleteDelegate(() =>
        {
            DialogManager.Instance.Hide("ScanUnlockDialog", null);
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25F, null);
        }));
    }
}

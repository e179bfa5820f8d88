/// <summary>
/// Scanning a physical blade's code into a blade slot (the parameter is the slot). Shows "ScanDialog".
/// </summary>
public class ScanState : BaseState
{
    public ScanState()
    {
    }

    public override void StartState(int parameter)
    {
        DialogManager.Instance.Show("ScanDialog", null, parameter);
        UIManager.Instance.FadeIn(true, true, 0.25F, null);
    }

    public override void EndState()
    {
        DialogManager.Instance.Hide("ScanDialog", null);
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        // The next state is switched in while the screen is covered, then faded back in.
        UIManager.Instance.FadeOut(true, true, 0.25F, new UIManager.FadeCompleteDelegate(() =>
        {
            DialogManager.Instance.Hide("ScanDialog", null);
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25F, null);
        }));
    }
}

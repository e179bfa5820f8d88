/// <summary>
/// Playing with a connected remote-controlled toy. Shows "RCDialog".
/// </summary>
public class RCState : BaseState
{
    public RCState()
    {
    }

    public override void StartState(int parameter)
    {
        DialogManager.Instance.Show("RCDialog", null, parameter);
        UIManager.Instance.FadeIn(true, true, 0.25F, null);
    }

    public override void EndState()
    {
        DialogManager.Instance.Hide("RCDialog", null);
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        // The next state is switched in while the screen is covered, then faded back in.
        UIManager.Instance.FadeOut(true, true, 0.25F, new UIManager.FadeCompleteDelegate(() =>
        {
            DialogManager.Instance.Hide("RCDialog", null);
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25F, null);
        }));
    }
}

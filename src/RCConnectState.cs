/// <summary>
/// Connecting to a remote-controlled toy. Shows "RCConnectDialog" and starts the link; the dialog
/// goes on to choosing the blade (RC_SELECT) through NextState.
/// </summary>
public class RCConnectState : BaseState
{
    public RCConnectState()
    {
    }

    public override void StartState(int parameter)
    {
        DialogManager.Instance.Show("RCConnectDialog", null, parameter);
        UIManager.Instance.FadeIn(true, true, 0.25F, null);
        RCBladeController.Instance.Connect();
    }

    public override void EndState()
    {
        DialogManager.Instance.Hide("RCConnectDialog", null);
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        // The next state is switched in while the screen is covered, then faded back in.
        UIManager.Instance.FadeOut(true, true, 0.25F, new UIManager.FadeCompleteDelegate(() =>
        {
            DialogManager.Instance.Hide("RCConnectDialog", null);
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25F, null);
        }));
    }
}

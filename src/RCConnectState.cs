/// <summary>
/// Connecting to a remote-controlled toy. Shows "RCConnectDialog" and starts the link (not when
/// blade select's back returns here); once the toy is linked it goes on to choosing the blade
/// (RC_SELECT).
/// </summary>
public class RCConnectState : BaseState
{
    private bool mLinked;

    public RCConnectState()
    {
    }

    public override void StartState(int parameter)
    {
        DialogManager.Instance.Show("RCConnectDialog", null, parameter);
        UIManager.Instance.FadeIn(true, true, 0.25F, null);
        mLinked = false;
        // Blade select's back ends the link and lands here; then only the connect button tries it.
        if (GameStateManager.Instance.PreviousState != StateType.RC_SELECT)
        {
            Connect();
        }
    }

    /// <summary>
    /// The screen's connect button: tries the link again, as when the toy was out of range.
    /// </summary>
    public void Connect()
    {
        RCBladeController.Instance.Connect();
    }

    /// <summary>
    /// The screen's back button: the title.
    /// </summary>
    public void GoBack()
    {
        NextState(StateType.INTRO, -1);
    }

    public override void Update(float dTime)
    {
        if (!mLinked && RCBladeController.Instance.IsConnected)
        {
            mLinked = true;
            AnalyticsManager.Instance.RecordRCConnect();
            NextState(StateType.RC_SELECT, -1);
        }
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

using System;

/// <summary>
/// Playing with a connected remote-controlled toy and the blade chosen for it. Shows "RCDialog".
/// When the toy is disconnected, play ends on the title screen.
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
        RCBladeController.Instance.OnDisconnect += OnDisconnect;
        RCBladeController.Instance.OnAvatarAttack += OnAvatarAttack;
        AnalyticsManager.Instance.RecordRCBattle();
    }

    public override void EndState()
    {
        RCBladeController.Instance.OnDisconnect -= OnDisconnect;
        RCBladeController.Instance.OnAvatarAttack -= OnAvatarAttack;
        DialogManager.Instance.Hide("RCDialog", null);
    }

    /// <summary>
    /// The screen's disconnect button.
    /// </summary>
    public void Disconnect()
    {
        RCBladeController.Instance.Disconnect();
    }

    private void OnDisconnect(object sender, EventArgs e)
    {
        NextState(StateType.INTRO, -1);
    }

    private void OnAvatarAttack(object sender, EventArgs e)
    {
        AnalyticsManager.Instance.RecordRCAvatarAttack();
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

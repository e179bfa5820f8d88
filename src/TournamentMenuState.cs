/// <summary>
/// Runs the tournament menu. StartState shows the dialog and fades in over 0.5 seconds, and
/// EndState hides the dialog. NextState fades out over 0.25 seconds, hides the dialog, switches
/// state and fades back in.
/// </summary>
public class TournamentMenuState : BaseState
{
    public TournamentMenuState()
    {
    }

    public override void Update(float dTime)
    {
    }

    public override void StartState(int parameter)
    {
        DialogManager.Instance.Show("TournamentMenuDialog", null, -1);
        UIManager.Instance.FadeIn(true, true, 0.5F, null);
    }

    public override void EndState()
    {
        DialogManager.Instance.Hide("TournamentMenuDialog", null);
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        UIManager.Instance.FadeOut(true, true, 0.25F, new UIManager.FadeCompleteDelegate(() =>
        {
            DialogManager.Instance.Hide("TournamentMenuDialog", null);
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25F, null);
        }));
    }
}

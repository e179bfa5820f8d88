/// <summary>
/// Game state that shows the game-type dialog with a one-second fade-in on entry. When asked to
/// move on, it fades out for a quarter second, hides the dialog, switches to the requested state
/// and fades back in; its per-frame update and exit do nothing.
/// </summary>
public class MultiplayerSetupState : BaseState
{
    public MultiplayerSetupState()
        : base()
    {
    }

    public override void Update(float dTime)
    {
    }

    public override void StartState(int parameter)
    {
        DialogManager.Instance.Show("GameTypeDialog", null, -1);
        UIManager.Instance.FadeIn(true, true, 1.0f, null);
    }

    public override void EndState()
    {
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate () 
        {
            DialogManager.Instance.Hide("GameTypeDialog", null);
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25f, null);
        });
    }
}

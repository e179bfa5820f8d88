/// <summary>
/// The single-player setup menu: a custom or a random opponent, or back to the title, each through
/// SinglePlayerSetupState.
/// </summary>
public class SinglePlayerDialog : DialogController
{
    public override void Enter()
    {
        base.Enter();
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    public void OnCustomOpponent()
    {
        State.CustomOpponent();
    }

    public void OnRandomOpponent()
    {
        State.RandomOpponent();
    }

    protected override void OnBack()
    {
        State.GoBack();
    }

    private SinglePlayerSetupState State
    {
        get { return (SinglePlayerSetupState)GameStateManager.Instance.GetCurrentState(); }
    }
}

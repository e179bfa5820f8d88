/// <summary>
/// The match summary's dialog, over the MatchResults scene that BattleResultsState or
/// TournamentResultsState shows. Its continue button (the scene's, shown once the meters are full)
/// leaves the summary as the state implies.
/// </summary>
public class MatchResultsDialog : DialogController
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

    /// <summary>
    /// After a battle the results state picks the way on by mode; after a tournament's results the
    /// challenges menu it was entered from follows.
    /// </summary>
    public void Continue()
    {
        BaseState state = GameStateManager.Instance.GetCurrentState();
        if (state is BattleResultsState)
        {
            ((BattleResultsState)state).Continue();
        }
        else
        {
            state.NextState(BaseState.StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_CHALLENGES);
        }
    }
}

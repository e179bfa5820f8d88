/// <summary>
/// The battle league screen: shows "BattleLeagueDialog", whose first panel comes from the state's
/// parameter (a BattleLeagueDialog.State value, or -1 for the splash).
/// </summary>
public class BattleLeagueState : BaseState
{
    public BattleLeagueState()
    {
    }

    public override void Update(float dTime)
    {
    }

    public override void StartState(int parameter)
    {
        DialogManager.Instance.Show("BattleLeagueDialog", null, parameter);
        UIManager.Instance.FadeIn(true, true, 0.25F, null);
    }

    /// <summary>
    /// The fade callback in NextState also hides this dialog, so either exit path leaves it closed.
    /// </summary>
    public override void EndState()
    {
        DialogManager.Instance.Hide("BattleLeagueDialog", null);
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        // The next state is switched in while the screen is covered, then faded back in.
        UIManager.Instance.FadeOut(true, true, 0.25F, new UIManager.FadeCompleteDelegate(() =>
        {
            DialogManager.Instance.Hide("BattleLeagueDialog", null);
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25F, null);
        }));
    }
}

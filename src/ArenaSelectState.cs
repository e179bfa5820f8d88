/// <summary>
/// Picking the arena before an exhibition or multiplayer battle. Shows "ArenaSelectDialog".
/// </summary>
public class ArenaSelectState : BaseState
{
    /// <summary>
    /// Shows the arena-select dialog when started and hides it when ended, each with a
    /// quarter-second fade; leaving waits for the fade-out to cover the screen before hiding the
    /// dialog, switching state and fading back in.
    /// </summary>
    public ArenaSelectState()
    {
    }

    public override void StartState(int parameter)
    {
        DialogManager.Instance.Show("ArenaSelectDialog", null, parameter);
        UIManager.Instance.FadeIn(true, true, 0.25F, null);
    }

    public override void EndState()
    {
        DialogManager.Instance.Hide("ArenaSelectDialog", null);
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        // Everything in this callback runs only after the fade-out completes, so the state switch
        // happens behind a covered screen.
        UIManager.Instance.FadeOut(true, true, 0.25F, new UIManager.FadeCompleteDelegate(() =>
        {
            DialogManager.Instance.Hide("ArenaSelectDialog", null);
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25F, null);
        }));
    }
}

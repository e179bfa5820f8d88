/// <summary>
/// The battle menu. Shows "BattleMenuDialog"; the parameter picks the sub-menu it opens on
/// (BattleMenuModel.MenuType, -1 = main).
/// </summary>
public class BattleMenuState : BaseState
{
    /// <summary>
    /// Id of the arena of the last battle started, for the league scores posted after it. -1 until
    /// a battle has started.
    /// </summary>
    public static int LastBattleArena = -1;

    public BattleMenuState()
    {
    }

    public override void StartState(int parameter)
    {
        DialogManager.Instance.Show("BattleMenuDialog", null, parameter);
        UIManager.Instance.FadeIn(true, true, 0.25F, null);
    }

    public override void EndState()
    {
        DialogManager.Instance.Hide("BattleMenuDialog", null);
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        // The next state is switched in while the screen is covered, then faded back in.
        UIManager.Instance.FadeOut(true, true, 0.25F, new UIManager.FadeCompleteDelegate(() =>
        {
            DialogManager.Instance.Hide("BattleMenuDialog", null);
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25F, null);
        }));
    }
}

/// <summary>
/// The training screen before each try: fight the chosen type's blade, or back to the training
/// menu.
/// </summary>
public class TrainingDialog : DialogController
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

    public void OnBattle()
    {
        State.BeginBattle();
    }

    protected override void OnBack()
    {
        State.NextState(BaseState.StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_TRAINING);
    }

    private TrainingState State
    {
        get { return (TrainingState)GameStateManager.Instance.GetCurrentState(); }
    }
}

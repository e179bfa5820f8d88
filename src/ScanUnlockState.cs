/// <summary>
/// Shows the blade scanned for a slot as unlocked after its first battle (parameter 1 = a
/// remote-controlled toy), then goes back to the blade room. Shows "ScanUnlockDialog".
/// </summary>
public class ScanUnlockState : BaseState
{
    public ScanUnlockState()
    {
    }

    public override void StartState(int parameter)
    {
        // The battle's own dialog is still up when the battle ends straight into this state.
        DialogManager.Instance.Hide("BattleDialog", null);
        DialogManager.Instance.Show("ScanUnlockDialog", null, parameter);
        UIManager.Instance.FadeIn(true, true, 0.25F, null);
        // A remote-controlled toy's unlock offers the title's RC button from now on.
        if (parameter == 1)
        {
            PlayerSaveDataManager.Instance.HasUnlockedRCButton = true;
            PlayerSaveDataManager.Instance.SavePlayerData(false);
        }
    }

    public override void EndState()
    {
        DialogManager.Instance.Hide("ScanUnlockDialog", null);
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        // The next state is switched in while the screen is covered, then faded back in.
        UIManager.Instance.FadeOut(true, true, 0.25F, new UIManager.FadeCompleteDelegate(() =>
        {
            DialogManager.Instance.Hide("ScanUnlockDialog", null);
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25F, null);
        }));
    }

    /// <summary>
    /// The continue button: the blade room, on the scanned blade (the current slot).
    /// </summary>
    public void Continue()
    {
        NextState(StateType.CHOOSEBLADE, -1);
    }
}

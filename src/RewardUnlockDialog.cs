/// <summary>
/// Shown when the level-up notice is confirmed at a level with a reward: the panel of the reward's
/// kind unlocks and saves it (Init) and shows it. Closing tells the dialogs that may sit underneath,
/// as the notice does when there is no reward.
/// </summary>
public class RewardUnlockDialog : DialogController
{
    public BeymasterArenaUnlockPanel ArenaPanel;
    public BeymasterBladeSkinUnlockPanel BladeSkinPanel;
    public BeymasterIconSetUnlockPanel IconSetPanel;

    public override void Enter()
    {
        base.Enter();

        ArenaPanel.Close();
        BladeSkinPanel.Close();
        IconSetPanel.Close();

        BeymasterLevelUnlock unlock = BeymasterManager.Instance.GetUnlock(BeymasterManager.Instance.Level);
        switch (unlock.Type)
        {
        case BeymasterLevelUnlock.UnlockType.Arena:
            ArenaPanel.Init(unlock);
            ArenaPanel.Open();
            break;
        case BeymasterLevelUnlock.UnlockType.BladeSkin:
            BladeSkinPanel.Init(unlock);
            BladeSkinPanel.Open();
            break;
        case BeymasterLevelUnlock.UnlockType.IconSet:
            IconSetPanel.Init(unlock);
            IconSetPanel.Open();
            break;
        }

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    public void OnConfirm()
    {
        AchievementsDialog achievementsDialog = DialogManager.Instance.GetDialog("AchievementsDialog") as AchievementsDialog;
        if (achievementsDialog != null)
        {
            achievementsDialog.ResortFXLayers();
        }

        WBBAResultsDialog wbbaResultsDialog = DialogManager.Instance.GetDialog("WBBAResultsDialog") as WBBAResultsDialog;
        if (wbbaResultsDialog != null)
        {
            wbbaResultsDialog.OnReturnFromBeymasterLevelUp();
        }

        DialogManager.Instance.Hide("RewardUnlockDialog", null);
    }
}

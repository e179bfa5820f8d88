using UnityEngine;

/// <summary>
/// The match summary's dialog, over the MatchResults scene that BattleResultsState or
/// TournamentResultsState shows. A part meter that reaches a level shows the level-up screen, whose
/// close resumes the summary; a Beymaster level reached shows its notice. Its continue button (the
/// scene's, shown once the meters are full) leaves the summary as the state implies.
/// </summary>
public class MatchResultsDialog : DialogController
{
    [SerializeField]
    private AvatarTrackLevelUpScreen levelUpScreen;

    private MatchResultsMeter[] mMeters;

    public override void Enter()
    {
        base.Enter();
        mMeters = MatchResultModel.Instance.results.GetComponentsInChildren<MatchResultsMeter>(true);
        foreach (MatchResultsMeter meter in mMeters)
        {
            meter.dispatch.AddEventListener("levelUp", OnPartLevelUp);
        }
        BeymasterManager.Instance.OnBeymasterLevelUp += OnBeymasterLevelUp;
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        foreach (MatchResultsMeter meter in mMeters)
        {
            meter.dispatch.RemoveEventListener("levelUp", OnPartLevelUp);
        }
        levelUpScreen.Dispatch.RemoveEventListener("close", OnLevelUpScreenClose);
        levelUpScreen.Close();
        BeymasterManager.Instance.OnBeymasterLevelUp -= OnBeymasterLevelUp;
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

    private void OnPartLevelUp()
    {
        foreach (MatchResultsMeter meter in mMeters)
        {
            if (meter.AtLevelUp)
            {
                levelUpScreen.Open(new LevelUpPartObject(meter.BladePart), MatchResultModel.Instance.summaryCueID);
                levelUpScreen.Dispatch.AddEventListener("close", OnLevelUpScreenClose);
            }
        }
    }

    private void OnLevelUpScreenClose()
    {
        levelUpScreen.Dispatch.RemoveEventListener("close", OnLevelUpScreenClose);
        MatchResultModel.Instance.results.OnReturnFromLevelUp();
    }

    private void OnBeymasterLevelUp()
    {
        DialogManager.Instance.Show("BeymasterLevelUpDialog", null, -1);
    }
}

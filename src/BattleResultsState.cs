using UnityEngine;

/// <summary>
/// After a round: shows BattleResultsDialog (Win, Lose or Draw), which launches the next round
/// while the match goes on, or ends a tournament match through OnTournamentMatchComplete. When any
/// other match is over, after the dialog's time this state shows the match summary
/// (MatchResultsScreen over MatchResultModel); a finished training match goes back to training.
/// Parameter 1 marks a training match.
/// </summary>
public class BattleResultsState : BaseState
{
    private const float k_SummaryDelay = 5.0f;

    private static MatchResultsScreen s_Scene;

    private float mTime;
    private bool mSummaryShown;

    public BattleResultsState()
    { }

    /// <summary>
    /// Whether the last results were of a training match, so its next round is launched as one.
    /// </summary>
    public static bool IsTrainingMatch { get; private set; }

    /// <summary>
    /// Removes the match summary, if one is shown.
    /// </summary>
    public static void KillScene()
    {
        if (s_Scene != null)
        {
            s_Scene.Kill();
            s_Scene.Close();
            Object.Destroy(s_Scene.gameObject);
            s_Scene = null;
        }
    }

    public override void StartState(int parameter)
    {
        IsTrainingMatch = parameter == 1;
        mTime = 0;
        mSummaryShown = false;

        AIBrain.Instance.StopMatch();
        DialogManager.Instance.Show("BattleResultsDialog", null, -1);
    }

    public override void Update(float dTime)
    {
        mTime += dTime;
        if (!mSummaryShown && mTime >= k_SummaryDelay
            && MatchManager.Instance.MatchIsOver() && MatchManager.Instance.GetCurrentTournament() == null)
        {
            mSummaryShown = true;
            if (IsTrainingMatch)
            {
                NextState(BaseState.StateType.TRAINING, 1);
            }
            else
            {
                ShowSummary();
            }
        }
    }

    public override void EndState()
    {
        DialogManager.Instance.Hide("BattleResultsDialog", null);
        DialogManager.Instance.Hide("MatchResultsDialog", null);
        KillScene();
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate()
        {
            DialogManager.Instance.Hide("BattleDialog", null);
            DialogManager.Instance.Hide("BattleResultsDialog", null);
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25f, null);
        });
    }

    /// <summary>
    /// A finished tournament match goes on to the next opponent after a win, otherwise to the
    /// tournament's results.
    /// </summary>
    public void OnTournamentMatchComplete()
    {
        if (MatchManager.Instance.NextTournamentRound())
        {
            NextState(BaseState.StateType.TOURNAMENTPROGRESS, -1);
        }
        else
        {
            NextState(BaseState.StateType.TOURNAMENTRESULTS, -1);
        }
    }

    /// <summary>
    /// Leaves the match summary: a WBBA battle for its run's overview (or the run's results once it
    /// is over), a league match for the league's results of it, an exhibition for the exhibition
    /// menu, any other battle for the title screen.
    /// </summary>
    public void Continue()
    {
        if (MatchManager.Instance.IsWBBA)
        {
            NextState(WBBATournamentManager.Instance.ActiveTournament.Complete ? BaseState.StateType.WBBA_RESULTS : BaseState.StateType.BATTLE_MENU,
                (int)BattleMenuModel.MenuType.MENU_WBBA_OVERVIEW);
            return;
        }
        switch (BattleMenuModel.Instance.Mode)
        {
            case BattleMenuModel.BattleMode.LEAGUE_EXHIBITION:
            case BattleMenuModel.BattleMode.LEAGUE_CHALLENGED:
            case BattleMenuModel.BattleMode.LEAGUE_CHALLENGER:
                NextState(BaseState.StateType.BATTLE_LEAGUE, (int)BattleLeagueDialog.State.DigitalResults);
                break;
            case BattleMenuModel.BattleMode.EXHIBITION_CUSTOM:
            case BattleMenuModel.BattleMode.EXHIBITION_RANDOM:
            case BattleMenuModel.BattleMode.EXHIBITION_RECENT:
                NextState(BaseState.StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_EXHIBITION);
                break;
            default:
                NextState(BaseState.StateType.INTRO, -1);
                break;
        }
    }

    private void ShowSummary()
    {
        // An online match ends its session here, on both devices, so neither stays in the room and
        // the summary's continue stays on this device.
        if (MatchManager.Instance.IsMultiplayer())
        {
            NetworkConnectionManager.Instance.SetConnectionLostDelegate(null);
            NetworkConnectionManager.Instance.Disconnect();
        }
        DialogManager.Instance.Hide("BattleResultsDialog", null);
        DialogManager.Instance.Hide("BattleDialog", null);

        MatchResultModel.Instance.Init(false);
        GameObject scene = Object.Instantiate(Resources.Load("Scenes/MatchResults") as GameObject);
        s_Scene = scene.GetComponent<MatchResultsScreen>();
        MatchResultModel.Instance.results = s_Scene;
        s_Scene.Init();
        s_Scene.Open();

        if (MatchResultModel.Instance.Result.headlineID == "battle_results_defeat_headline")
        {
            MatchResultModel.Instance.summaryCueID = AudioManager.Instance.PlayCue("Audio/Cues/BattleSummary_Defeat", 0, false);
        }
        else
        {
            MatchResultModel.Instance.summaryCueID = AudioManager.Instance.PlayCue("Audio/Cues/BattleSummary", 0, false);
        }
        DialogManager.Instance.Show("MatchResultsDialog", null, -1);
    }
}

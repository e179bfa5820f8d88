/*
 * Shows the end of a tournament in two steps. StartState records the outcome (achievements,
 * analytics, rewards, completion) and saves with the tournament marked finished. It then
 * disconnects, parks both blades and opens a trophy scene. Continue needs the trophy scene made by
 * StartState; it swaps that scene for the match results screen, with a summary cue and dialog.
 * EndState hides the battle and result dialogs, destroys the results screen and clears the current
 * tournament.
 */
using UnityEngine;

public class TournamentResultsState : BaseState
{
    private TournamentResultsScene trophyScene;

    private MatchResultsScreen scene;

    public TournamentResultsState()
    {
    }

    public override void StartState(int parameter)
    {
        // The recording steps run before any blade is changed below, and completion is committed
        // before the tournament is marked complete by its id.
        AchievementManager.Instance.CompleteTournament(BladeManager.Instance.GetLocalBlade());
        AnalyticsManager.Instance.RecordTournament(PlayerSaveDataManager.Instance.CurrentBlade, MatchManager.Instance.GetCurrentTournament(), MatchManager.Instance.GetTournamentPlace());
        PlayerSaveDataManager.Instance.CommitTournamentCompletion(PlayerSaveDataManager.Instance.CurrentBlade, MatchManager.Instance.GetCurrentTournament(), MatchManager.Instance.GetTournamentPlace());
        TournamentManager.Instance.MarkTournamentComplete(MatchManager.Instance.GetCurrentTournament().id);
        // Saved as finished, so a start after the program closes here does not resume it.
        PlayerSaveDataManager.Instance.SetLastKnownTournamentRound(-1);
        PlayerSaveDataManager.Instance.SavePlayerData(true);
        NetworkConnectionManager.Instance.Disconnect();
        BeyBlade remoteBlade = BladeManager.Instance.GetRemoteBlade();
        remoteBlade.SetState(BeyBlade.BeyBladeState.INACTIVE);
        remoteBlade.gameObject.SetActive(false);
        // The local blade is reset into its exhibit state with its tilt cleared, and stays hidden
        // until Continue shows it.
        BeyBlade localBlade = BladeManager.Instance.GetLocalBlade();
        localBlade.Reset();
        localBlade.gameObject.SetActive(false);
        localBlade.SetState(BeyBlade.BeyBladeState.EXHIBIT);
        localBlade.TiltTransform.localRotation = Quaternion.identity;
        localBlade.WobbleTiltTransform.localRotation = Quaternion.identity;
        localBlade.Attributes.SetHitPoints(0.05F);
        // A LOOKAT camera aimed at the origin, for the trophy scene.
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, null, null, 0F, new Vector3(0F, 0F, 0F), new Vector3(0F, 0F, 0F));
        DialogManager.Instance.Show("TournamentResultsDialog", null, -1);
        GameObject trophyScenePrefab = Resources.Load("Scenes/TournamentResultsScene") as GameObject;
        MusicManager.Instance.Play("Theme_General", true);
        GameObject trophySceneObject = UnityEngine.Object.Instantiate<GameObject>(trophyScenePrefab);
        trophyScene = trophySceneObject.GetComponent<TournamentResultsScene>();
        trophyScene.Init();
        trophyScene.Open();
    }

    public void Continue()
    {
        trophyScene.Close();
        BeyBlade localBlade = BladeManager.Instance.GetLocalBlade();
        localBlade.gameObject.SetActive(true);
        // The model is initialised before the results screen is created and attached to it.
        MatchResultModel.Instance.Init(false);
        GameObject resultsPrefab = Resources.Load("Scenes/MatchResults") as GameObject;
        GameObject resultsObject = UnityEngine.Object.Instantiate<GameObject>(resultsPrefab);
        scene = resultsObject.GetComponent<MatchResultsScreen>();
        // The model gets the screen before Init and Open run on it.
        MatchResultModel.Instance.results = scene;
        scene.Init();
        scene.Open();
        // A defeat headline plays the defeat cue, the earnings headline plays none, and any other
        // headline plays the normal summary cue. The cue id is kept on the model.
        if (MatchResultModel.Instance.Result.headlineID == "battle_results_defeat_headline")
        {
            MatchResultModel.Instance.summaryCueID = AudioManager.Instance.PlayCue("Audio/Cues/BattleSummary_Defeat", 0, false);
        }
        else if (MatchResultModel.Instance.Result.headlineID != "avatar_track_results_earnings")
        {
            MatchResultModel.Instance.summaryCueID = AudioManager.Instance.PlayCue("Audio/Cues/BattleSummary", 0, false);
        }
        MusicManager.Instance.Play("Theme_General", true);
        DialogManager.Instance.Show("MatchResultsDialog", null, -1);
        DialogManager.Instance.Hide("TournamentResultsDialog", null);
    }

    public override void EndState()
    {
        DialogManager.Instance.Hide("BattleDialog", null);
        DialogManager.Instance.Hide("BattleResultsDialog", null);
        DialogManager.Instance.Hide("MatchResultsDialog", null);
        // Only the results screen made in Continue is destroyed here; it is null if Continue never
        // ran.
        if (scene != null)
        {
            scene.Close();
            UnityEngine.Object.Destroy(scene.gameObject);
            scene = null;
        }
        // The tournament is over, so a later battle is an ordinary one.
        MatchManager.Instance.StartTournament(null);
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        // The fade-out callback switches state and fades back in, without hiding a dialog itself.
        UIManager.Instance.FadeOut(true, true, 0.25F, new UIManager.FadeCompleteDelegate(() =>
        {
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25F, null);
        }));
    }
}

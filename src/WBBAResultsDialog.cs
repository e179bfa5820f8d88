using UnityEngine.UI;

/// <summary>
/// The WBBA results screen shown over the trophy scene: the run's points and its wins, losses and
/// draws. Its continue ends the run and goes back to the battle menu. The Beymaster level-up
/// notice hands control back through OnReturnFromBeymasterLevelUp.
/// </summary>
public class WBBAResultsDialog : DialogController
{
    public Text PointsText;
    public Text WinsText;
    public Text LossesText;
    public Text DrawsText;

    public override void Enter()
    {
        base.Enter();

        WBBATournamentData run = WBBATournamentManager.Instance.ActiveTournament;
        PointsText.text = run.Points.ToString("#,##0");
        WinsText.text = run.Wins.ToString();
        LossesText.text = run.Losses.ToString();
        DrawsText.text = run.Draws.ToString();

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    public void OnContinueClick()
    {
        WBBATournamentManager.Instance.EndTournament();
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.BATTLE_MENU, -1);
    }

    /// <summary>
    /// The level-up notice was closed; the results are shown again.
    /// </summary>
    public void OnReturnFromBeymasterLevelUp()
    {
        gameObject.SetActive(true);
    }
}

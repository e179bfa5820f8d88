using UnityEngine.UI;

/// <summary>
/// The tournament's results over the trophy scene: the place reached and the coins and XP (to each
/// part) it paid. Its continue goes on to the match summary.
/// </summary>
public class TournamentResultsDialog : DialogController
{
    public Text PlaceText;
    public Text CoinsText;
    public Text XPText;

    public override void Enter()
    {
        base.Enter();

        PlaceText.text = MatchManager.Instance.GetTournamentPlace().ToString();
        CoinsText.text = "+" + PlayerSaveDataManager.Instance.LastPoints.ToString("#,##0");
        XPText.text = "+" + PlayerSaveDataManager.Instance.LastExp.ToString("#,##0");

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    public void OnContinueClick()
    {
        ((TournamentResultsState)GameStateManager.Instance.GetCurrentState()).Continue();
    }
}

using UnityEngine.UI;

/// <summary>
/// Shown over blade select to enter the WBBA event picked in the battle menu with the blade just
/// selected: the event, the battles it allows and the days it lasts. Confirm starts the run and
/// goes on to its overview; cancel returns to blade select.
/// </summary>
public class EnterWBBATournamentDialog : DialogController
{
    public Text TypeText;
    public Text BattlesText;
    public Text DaysText;

    public override void Enter()
    {
        base.Enter();

        WBBATournamentType type = BattleMenuModel.Instance.WBBASelectedTournament;
        TypeText.text = type.ToString().ToUpper();
        BattlesText.text = WBBATournamentManager.kMaxBattles[(int)type].ToString();
        DaysText.text = WBBATournamentManager.kDays[(int)type].ToString();

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    public void OnConfirmClick()
    {
        WBBATournamentManager.Instance.EnterTournament(BattleMenuModel.Instance.WBBASelectedTournament, BattleMenuModel.Instance.PlayerBladeDescription);
        ((BladeSelectState)GameStateManager.Instance.GetCurrentState()).BattleWBBA();
    }

    public void OnCancelClick()
    {
        DialogManager.Instance.Hide("EnterWBBATournamentDialog", null);
    }
}

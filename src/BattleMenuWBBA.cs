/// <summary>
/// WBBA battle menu: one panel button per event type, its id the type's name ("daily", "weekly").
/// The picked event is entered after blade select, with the blade selected there.
/// </summary>
public class BattleMenuWBBA : BattleMenu {

    public SnappyButton2[] PanelButtons;

    public override void Init()
    {
        foreach (SnappyButton2 p in PanelButtons)
        {
            p.AddEventListener("click", OnPanelSelect);
        }
    }

    public override void Open()
    {
        gameObject.SetActive(true);
    }

    public override void Close()
    {
        gameObject.SetActive(false);
    }

    public void OnPanelSelect(string id)
    {
        BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.WBBA;
        BattleMenuModel.Instance.WBBASelectedTournament = (WBBATournamentType)System.Enum.Parse(typeof(WBBATournamentType), id, true);
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SELECT_BLADE, -1);
    }
}

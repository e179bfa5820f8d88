/// <summary>
/// Training battle menu: one panel button per blade type, its id the type's name ("attack",
/// "defend", "stamina", "balanced"). The type is both the blade select requirement and the
/// training opponent's type.
/// </summary>
public class BattleMenuTraining : BattleMenu {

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
        BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.TRAINING;
        BattleMenuModel.Instance.AbilityTypeRequirement = (Ability.AbilityType)System.Enum.Parse(typeof(Ability.AbilityType), id, true);
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SELECT_BLADE, -1);
    }
}

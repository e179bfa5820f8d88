using UnityEngine;

/// <summary>
/// Exhibition battle menu. Each panel button's id is a choice of opponent: random (about the
/// player's own levels, rolled at blade select), recent (the opponent of the last battle, which
/// the model keeps between visits, so its panel shows only once there is one) or custom (built on
/// the choose opponent screen).
/// </summary>
public class BattleMenuExhibition : BattleMenu {

    public SnappyButton2[] PanelButtons;
    public GameObject RecentPanel;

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
        RecentPanel.SetActive(BattleMenuModel.Instance.OpponentBladeDescription != null);
    }

    public override void Close()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Ids that match no case are ignored.
    /// </summary>
    public void OnPanelSelect(string id)
    {
        switch (id)
        {
            case "random":
                BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.EXHIBITION_RANDOM;
                GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SELECT_BLADE, -1);
                break;
            case "recent":
                BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.EXHIBITION_RECENT;
                GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SELECT_BLADE, -1);
                break;
            case "custom":
                BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.EXHIBITION_CUSTOM;
                GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.CHOOSEOPPONENT, -1);
                break;
        }
    }
}

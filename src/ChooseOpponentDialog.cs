/// <summary>
/// The custom opponent builder of an exhibition. It starts on random parts; the user cycles the
/// opponent's layer, disk and driver through every part and sets each part's level, then goes on
/// to blade select to fight it. Parameter 0 means it was opened from the single-player setup, which
/// Back returns to; otherwise Back returns to the exhibition menu.
/// </summary>
public class ChooseOpponentDialog : DialogController
{
    public OpponentLevelSelect TopSelect;
    public OpponentLevelSelect MiddleSelect;
    public OpponentLevelSelect BottomSelect;
    public OpponentContainer Opponent;
    public OpponentSelectRipFireController RipFire;

    private BladePartId mTop;
    private BladePartId mMiddle;
    private BladePartId mBottom;

    public override void Enter()
    {
        base.Enter();

        TopSelect.Init();
        MiddleSelect.Init();
        BottomSelect.Init();
        TopSelect.dispatch.AddEventListener("change", UpdateOpponent);
        MiddleSelect.dispatch.AddEventListener("change", UpdateOpponent);
        BottomSelect.dispatch.AddEventListener("change", UpdateOpponent);

        BladeManager.Instance.GetRandomParts(ref mTop, ref mMiddle, ref mBottom);
        UpdateOpponent();

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    /// <summary>
    /// The opponent as built: the shown parts, each at the level its slider gives.
    /// </summary>
    private BladeDescription GetOpponent()
    {
        return new BladeDescription(mTop, mMiddle, mBottom, TopSelect.Level, MiddleSelect.Level, BottomSelect.Level);
    }

    // Part cycling offers every part (allBlades), and the disk keeps its rip-fire kind, as in the
    // blade room.
    public void OnNextTop()
    {
        mTop = BladeManager.Instance.GetNextTop(mTop, true);
        UpdateOpponent();
    }

    public void OnPrevTop()
    {
        mTop = BladeManager.Instance.GetPrevTop(mTop, true);
        UpdateOpponent();
    }

    public void OnNextMiddle()
    {
        mMiddle = BladeManager.Instance.GetNextMiddle(mMiddle, true, BladeManager.Instance.GetBladeMiddle(mMiddle).RipFire);
        UpdateOpponent();
    }

    public void OnPrevMiddle()
    {
        mMiddle = BladeManager.Instance.GetPrevMiddle(mMiddle, true, BladeManager.Instance.GetBladeMiddle(mMiddle).RipFire);
        UpdateOpponent();
    }

    public void OnNextBottom()
    {
        mBottom = BladeManager.Instance.GetNextBottom(mBottom, true);
        UpdateOpponent();
    }

    public void OnPrevBottom()
    {
        mBottom = BladeManager.Instance.GetPrevBottom(mBottom, true);
        UpdateOpponent();
    }

    /// <summary>
    /// Fights the built opponent as a custom exhibition, after the player's blade is chosen.
    /// </summary>
    public void OnContinueClick()
    {
        BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.EXHIBITION_CUSTOM;
        BattleMenuModel.Instance.OpponentBladeDescription = GetOpponent();
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SELECT_BLADE, -1);
    }

    public void OnBackClick()
    {
        if (Parameter == 0)
        {
            GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SINGLEPLAYERSETUP, -1);
        }
        else
        {
            GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_EXHIBITION);
        }
    }

    private void UpdateOpponent()
    {
        BladeLayer top = BladeManager.Instance.GetBladeTop(mTop);
        BladeDisk middle = BladeManager.Instance.GetBladeMiddle(mMiddle);
        BladeDriver bottom = BladeManager.Instance.GetBladeBottom(mBottom);

        TopSelect.UpdatePart(top.PartName);
        TopSelect.UpdateAlias(top.AliasName ?? string.Empty);
        MiddleSelect.UpdatePart(middle.PartName);
        MiddleSelect.UpdateAlias(middle.AliasName ?? string.Empty);
        BottomSelect.UpdatePart(bottom.PartName);
        BottomSelect.UpdateAlias(bottom.AliasName ?? string.Empty);

        Opponent.Load(GetOpponent());
        RipFire.UpdateParts(middle, bottom);
    }
}

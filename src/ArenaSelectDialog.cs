/// <summary>
/// The arena picker before an exhibition or a hosted multiplayer battle, hosting ArenaSelectMenu.
/// The picker makes the arena it shows current; the confirmed one also becomes the player's saved
/// arena. An exhibition then sends the two blades, which starts the battle intro; a host goes on
/// to the multiplayer lounge. Back returns to blade select.
/// </summary>
public class ArenaSelectDialog : DialogController
{
    public ArenaSelectMenu Menu;

    public override void Enter()
    {
        base.Enter();

        Menu.Init();
        Menu.Open();
        Menu.ArenaSelect.UpdateArenaCamera();
        Menu.OnArenaSelect += OnArenaSelect;

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        Menu.OnArenaSelect -= OnArenaSelect;
        Menu.Close();

        Exited();
    }

    public void OnBackClick()
    {
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SELECT_BLADE, -1);
    }

    private void OnArenaSelect(ArenaDesc arena)
    {
        PlayerSaveDataManager.Instance.CurrentArena = arena.Id;

        if (BattleMenuModel.Instance.Mode == BattleMenuModel.BattleMode.MULTIPLAYER_HOST)
        {
            GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_MULTIPLAYER_LOUNGE);
            return;
        }

        // As blade select does for a league exhibition: the player's blade for slot 0 and the
        // opponent for slot 1, once the screen is covered. The second one starts the battle intro.
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate()
        {
            MatchManager.Instance.SetLocalPlayerBladeSlot(PlayerSaveDataManager.Instance.CurrentBlade);
            NetworkMessageManager.Instance.SendMessage(NetworkMessageIDs.ID.CREATE_BLADE, new CreateBladeMessage(0, BattleMenuModel.Instance.PlayerBladeDescription), true);
            NetworkMessageManager.Instance.SendMessage(NetworkMessageIDs.ID.CREATE_BLADE, new CreateBladeMessage(1, BattleMenuModel.Instance.OpponentBladeDescription), true);
        });
    }
}

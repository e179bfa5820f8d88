/*
 * A menu state in which the player picks a blade before a battle. StartState resets the match,
 * stops the AI, clears blades and shows BladeSelectDialog. Each Battle method starts a 0.25 s
 * fade-out whose completion handler hides the dialog and moves on: exhibition goes to arena
 * selection, multiplayer goes to arena selection or the lounge, WBBA goes to its overview menu,
 * and league exhibition sends create-blade messages for both blades instead of switching state
 * here. GoBack picks the screen to return to from BattleMenuModel.Mode and leaves through
 * NextState.
 */
using UnityEngine;

public class BladeSelectState : BaseState
{
    /// <summary>
    /// Set before the fade starts, because the completion handler takes no arguments and reads the
    /// choice from here.
    /// </summary>
    private bool selectArena;

    //---------------------------------------------------------------------------

    public BladeSelectState()
    { }

    public override void StartState(int parameter)
    {
        // Resetting the match, AI and blades on entry means no blades from an earlier battle
        // remain while the player picks.
        MatchManager.Instance.NewMatch();
        AIBrain.Instance.StopMatch();
        BladeManager.Instance.ClearBlades();

        DialogManager.Instance.Show("BladeSelectDialog", null, -1);
        UIManager.Instance.FadeIn(true, true, 0.25f, null);
    }

    public void BattleExhibition()
    {
        // The state switch is done in the handler, after the fade-out completes, not in this call.
        UIManager.Instance.FadeOut(true, true, 0.25f, OnFadeOutForExhibitionBattle);
    }

    public void BattleMultiplayer(bool selectArena)
    {
        this.selectArena = selectArena;
        UIManager.Instance.FadeOut(true, true, 0.25f, OnFadeOutForMultiplayer);
    }

    public void BattleLeagueExhibition()
    {
        ArenaManager.Instance.ShowArena(false);
        selectArena = false;

        UIManager.Instance.FadeOut(true, true, 0.25f, OnFadeOutForLeagueExhibition);
    }

    public void BattleWBBA()
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, OnFadeOutForWBBA);
    }

    void OnFadeOutForExhibitionBattle()
    {
        DialogManager.Instance.Hide("BladeSelectDialog", null);
        GameStateManager.Instance.SwitchToState(StateType.SELECT_ARENA, -1);
    }

    void OnFadeOutForMultiplayer()
    {
        DialogManager.Instance.Hide("BladeSelectDialog", null);
        if (selectArena)
        {
            GameStateManager.Instance.SwitchToState(StateType.SELECT_ARENA, -1);
        }
        else
        {
            GameStateManager.Instance.SwitchToState(StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_MULTIPLAYER_LOUNGE);
        }
    }

    void OnFadeOutForLeagueExhibition()
    {
        DialogManager.Instance.Hide("BladeSelectDialog", null);

        BladeDescription playerBladeDescription = BattleMenuModel.Instance.PlayerBladeDescription;
        BladeDescription cpuBladeDescription = BattleMenuModel.Instance.OpponentBladeDescription;
        MatchManager.Instance.SetLocalPlayerBladeSlot(PlayerSaveDataManager.Instance.CurrentBlade);
        // Slot 0 gets the player's blade description and slot 1 the opponent's, both taken from
        // BattleMenuModel.
        NetworkMessageManager.Instance.SendMessage(NetworkMessageIDs.ID.CREATE_BLADE, new CreateBladeMessage(0, playerBladeDescription), true);
        NetworkMessageManager.Instance.SendMessage(NetworkMessageIDs.ID.CREATE_BLADE, new CreateBladeMessage(1, cpuBladeDescription), true);
    }

    void OnFadeOutForWBBA()
    {
        DialogManager.Instance.Hide("BladeSelectDialog", null);
        DialogManager.Instance.Hide("EnterWBBATournamentDialog", null);
        GameStateManager.Instance.SwitchToState(StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_WBBA_OVERVIEW);
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        // General exit used by GoBack: after a 0.25 s fade-out it hides the dialog and switches to
        // the given state and parameter.
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate()
            {
                DialogManager.Instance.Hide("BladeSelectDialog", null);
                GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            }
        );
    }

    public void GoBack()
    {
        // Custom exhibition returns to opponent choice. The other exhibition modes, challenge,
        // training, head-to-head and WBBA return to their battle menu pages, and league modes
        // return to the battle league screen. Any mode not listed does nothing.
        switch (BattleMenuModel.Instance.Mode)
        {
            case BattleMenuModel.BattleMode.EXHIBITION_CUSTOM:
                NextState(BaseState.StateType.CHOOSEOPPONENT, -1);
                break;
            case BattleMenuModel.BattleMode.EXHIBITION_RECENT:
                NextState(BaseState.StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_EXHIBITION);
                break;
            case BattleMenuModel.BattleMode.EXHIBITION_RANDOM:
                NextState(BaseState.StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_EXHIBITION);
                break;
            case BattleMenuModel.BattleMode.CHALLENGE:
                NextState(BaseState.StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_CHALLENGES);
                break;
            case BattleMenuModel.BattleMode.TRAINING:
                NextState(BaseState.StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_TRAINING);
                break;
            case BattleMenuModel.BattleMode.MULTIPLAYER_HOST:
                NextState(BaseState.StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_HEAD_TO_HEAD);
                break;
            case BattleMenuModel.BattleMode.MULTIPLAYER_RANDOM:
                NextState(BaseState.StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_HEAD_TO_HEAD);
                break;
            case BattleMenuModel.BattleMode.MULTIPLAYER_GUEST:
                // A guest refuses the pending chat request before leaving, as a challenged league
                // player does below.
                ChatServer.Instance.RefuseRequest();
                NextState(BaseState.StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_HEAD_TO_HEAD);
                break;
            case BattleMenuModel.BattleMode.WBBA:
                NextState(BaseState.StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_WBBA);
                break;
            case BattleMenuModel.BattleMode.LEAGUE_EXHIBITION:
                // Returns to the league screen on its digital exhibition selection page.
                NextState(StateType.BATTLE_LEAGUE, (int)BattleLeagueDialog.State.SelectDigitalExhibition);
                break;
            case BattleMenuModel.BattleMode.LEAGUE_CHALLENGED:
                ChatServer.Instance.RefuseRequest();
                NextState(StateType.BATTLE_LEAGUE, -1);
                break;
            case BattleMenuModel.BattleMode.LEAGUE_CHALLENGER:
                // A league challenger sets its chat status back to Online and returns to digital
                // game selection.
                ChatServer.Instance.SetCurrentStatus(FriendStatus.Online);
                NextState(StateType.BATTLE_LEAGUE, (int)BattleLeagueDialog.State.SelectDigitalGame);
                break;
            default:
                break;
        }
    }

    private void FadeOutForGoBackFinished()
    {
        DialogManager.Instance.Hide("BladeSelectDialog", null);
        GameStateManager.Instance.GoBack(-1);
    }
}

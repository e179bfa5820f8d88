/*
 * The top-level battle menu. Its panel buttons go to the league state, switch BattleMenuModel.Menu
 * to a submenu, or pick a WBBA screen by tournament progress. Init hooks the buttons and shows the
 * league invite badge from saved data, then refreshes it after a league sync. Open shows the
 * player's arena and clears the WBBA match flags. Kill unhooks the buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BattleMenuMain : BattleMenu {

    public SnappyButton2[] PanelButtons;
    public WBBAPanelController WBBAPanel;

    public GameObject BattleLeagueInvites;
    public Text BattleLeagueInviteCount;
    public SnappyButton2 WBBAButton;

    public override void Init()
    {
        foreach(SnappyButton2 p in PanelButtons)
        {
            p.AddEventListener("click", OnPanelSelect);
        }
        WBBAPanel.Init();
		SyncBattleLeagueIcon();

		StartCoroutine(SyncRoutine());
    }

	public IEnumerator SyncRoutine() {
		DataManager.SyncLeagues sync = new DataManager.SyncLeagues();		
		yield return sync.Run();
		// The badge is drawn once from saved data and again after the sync, so new invites appear
		// without reopening the menu.
		SyncBattleLeagueIcon();
	}

	public void SyncBattleLeagueIcon() {
		int invites = 0;
		// Invites are summed over league slots 0 to 2; slots holding 1, 0 and 2 invites give a
		// badge reading 3.
		for(int i = 0; i < 3; ++i) {
			LeagueSlot league = PlayerSaveDataManager.Instance.LoadLeagueSlot(i);
			invites += league.Invites.Count;
		}

		if(invites > 0) {
			BattleLeagueInvites.SetActive(true);
			BattleLeagueInviteCount.text = invites.ToString();
		} else {
			BattleLeagueInvites.SetActive(false);
		}
	}

    public override void Open()
    {
        gameObject.SetActive(true);

        ArenaManager.Instance.SetCurrentArena(PlayerSaveDataManager.Instance.CurrentArena);
        ArenaManager.Instance.ShowWBBALogo(false);
        ArenaManager.Instance.ShowArena(true);
        ArenaManager.Instance.PlayIntroAnim(0.25f);
        // Both WBBA flags are cleared so a match started from here is not treated as WBBA unless a
        // later screen sets them again.
        MatchManager.Instance.IsWBBA = false;
        BattleMenuModel.Instance.IsWbbaMatch = false;
    }

    public override void Close()
    {
        gameObject.SetActive(false);
    }

    public override void Kill()
    {
        foreach (SnappyButton2 p in PanelButtons)
        {
            p.RemoveEventListener("click", OnPanelSelect);
        }
    }

    public void OnPanelSelect(string id)
    {
        // Ids not matched by a case are ignored.
        switch(id)
        {
            case "battle_league":
                GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.BATTLE_LEAGUE, -1);
                break;
            case "exhibition":
                // Setting Menu raises the model's OnMenuChange with the new value.
                BattleMenuModel.Instance.Menu = BattleMenuModel.MenuType.MENU_EXHIBITION;
                break;
            case "headToHead":
                BattleMenuModel.Instance.Menu = BattleMenuModel.MenuType.MENU_HEAD_TO_HEAD;
                break;
            case "challenges":
                BattleMenuModel.Instance.Menu = BattleMenuModel.MenuType.MENU_CHALLENGES;
                break;
            case "training":
                BattleMenuModel.Instance.Menu = BattleMenuModel.MenuType.MENU_TRAINING;
                break;
            case "wbba":
                // With an active tournament, a finished one goes to the results state and an
                // unfinished one to the overview; without one, the WBBA menu opens.
                if(PlayerSaveDataManager.Instance.HasActiveWBBATournament)
                {
                    if(WBBATournamentManager.Instance.ActiveTournament.Complete)
                    {
                        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.WBBA_RESULTS, -1);
                    }
                    else
                    {
                        BattleMenuModel.Instance.Menu = BattleMenuModel.MenuType.MENU_WBBA_OVERVIEW;
                    }
                }
                else
                {
                    BattleMenuModel.Instance.Menu = BattleMenuModel.MenuType.MENU_WBBA;
                }
                break;
        }
    }
}

/*
 * Hosts the battle-mode overlay and switches among three sub-menus: battle selection, the
 * multiplayer game list and the multiplayer join screen. Open shows the overlay with every
 * sub-menu closed and starts a short delay, after which Update enters battle selection once. The
 * Mode setter opens one sub-menu and closes the other two, and OnBackClick steps back from join to
 * the game list, then to battle selection, and finally closes. Close clears the mode, hides
 * everything and raises a close event on the lazily created dispatcher.
 */
using UnityEngine;

public class BattleModeSelect : MonoBehaviour
{
	[SerializeField] private BattleModeSelectMenu selectMenu;
	[SerializeField] private JoinMultiplayerGame joinMultiplayer;
	[SerializeField] private OverlayPanelController overlayPanel;
	[SerializeField] private SelectMultiplayerGameMenu selectMultiplayerMenu;
	[SerializeField] private PromptController multiplayerErrorPrompt;
	[SerializeField] private ChooseBladeDialog chooseBlade;
	
	private EventDispatcher _dispatch;
	
	public const string MODE_JOIN_MULTIPLAYER = "joinMultiplayer";
	public const string MODE_SELECT_MULTIPLAYER = "selectMultiplayer";
	public const string MODE_SELECT_BATTLE = "selectBattle";
	
	private string _mode = string.Empty;
	/// <summary>
	/// _entered ensures the selection mode is set only once per Open; _open keeps Update idle while
	/// closed.
	/// </summary>
	private bool _entered;
	private bool _open;
	private float _delay;
	/// <summary>
	/// Seconds between Open and showing the battle selection menu.
	/// </summary>
	private const float OPEN_DELAY = .4f;
	
	public void Init() {
		overlayPanel.Close();
		gameObject.SetActive(false);
		selectMenu.Init();
	}

	public void Update() {
		if (!_open) return;
		if (_delay > 0) {
			_delay -= Time.deltaTime;	
		} else {
			if (!_entered) {
				Mode = BattleModeSelect.MODE_SELECT_BATTLE;
				_entered = true;
			}
		}
	}
	
	public void Open() {
		_open = true;
		_entered = false;
		_delay = OPEN_DELAY;
		gameObject.SetActive(true);
		overlayPanel.Open();
		
		selectMenu.Close();
		joinMultiplayer.Close();
		selectMultiplayerMenu.Close();

	}
	
	public void Close() {
		// Clearing the mode first makes the next Open's delayed assignment count as a change in
		// the Mode setter.
		Mode = string.Empty;
		_open = false;
		overlayPanel.Close();
		joinMultiplayer.Close();
		selectMenu.Close();
		selectMultiplayerMenu.Close();
		Dispatch.DispatchEvent("close");
		gameObject.SetActive(false);
	}

	public EventDispatcher Dispatch {
		get {
			if (_dispatch == null) _dispatch = new EventDispatcher();
			return _dispatch;
		}
	}
	
	public string Mode {
		get {
			return _mode;
		}
		set {
			// Assigning the current mode does nothing; a value matching no case, including empty,
			// opens no sub-menu but is still stored.
			if (_mode == value) return;
			switch (value) {
			case MODE_SELECT_MULTIPLAYER:
				selectMenu.Close();
				joinMultiplayer.Close();
				selectMultiplayerMenu.Open();
				break;
			case MODE_JOIN_MULTIPLAYER:
				selectMenu.Close();
				selectMultiplayerMenu.Close();
				joinMultiplayer.Open();
				break;
			case MODE_SELECT_BATTLE:
				selectMenu.Open();
				selectMultiplayerMenu.Close();
				joinMultiplayer.Close();
				break;
			}
			_mode = value;
		}
	}
	

	
	public void OnBackClick() {
		switch (Mode) {
		case MODE_JOIN_MULTIPLAYER:
			// Leaving the join screen stops the multiplayer client before returning to the game
			// list.
			joinMultiplayer.StopClient();
			Mode = MODE_SELECT_MULTIPLAYER;
			break;
		case MODE_SELECT_MULTIPLAYER:
			Mode = MODE_SELECT_BATTLE;
			break;
		case MODE_SELECT_BATTLE:
			Close();
			break;
		}
	}
	
	public void OnTrainingClick() {
		// Both this handler and the tournament handler hide the choose-blade dialog and cast the
		// current game state to ChooseBladesState, so it must be that state.
		DialogManager.Instance.Hide("ChooseBladeDialog");
		((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).Play();
	}
	
	public void OnMultiplayerClick() {
	}
	public void OnTournamentClick() {
		DialogManager.Instance.Hide("ChooseBladeDialog");
		((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).NextState(BaseState.StateType.TOURNAMENTMENU, 0);
	}
}

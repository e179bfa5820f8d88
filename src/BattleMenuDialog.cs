/*
 * Runs the battle menu screen as one dialog that swaps between eight BattleMenu panels, driven by
 * the shared BattleMenuModel. Enter closes every panel, clears the model's battle restrictions and
 * WBBA state, subscribes OnMenuChange to the model and then assigns model.Menu from Parameter,
 * with -1 meaning the main menu. OnMenuChange closes the previous panel, updates the headline and
 * the fly-by camera, and initialises and opens the new panel. OnBack moves between menus by
 * writing model.Menu, or leaves the screen through GameStateManager. Exit unsubscribes and closes
 * currentMenu, so it relies on OnMenuChange having set that field.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleMenuDialog : DialogController
{
    //################################
    // Editable Fields
    //################################

    public GameObject Headline;
    public Text HeadlineText;
    public BattleMenu Main;
    public BattleMenu Exhibition;
    public BattleMenu HeadToHead;
    public BattleMenu Challenges;
    public BattleMenu Training;
    public BattleMenu WBBA;
    public BattleMenu WBBAOverivew;
    public BattleMenu MultiplayerLounge;

    public Image ArenaTint;

    /// <summary>
    /// The panel that is open now; it is assigned only in OnMenuChange and is closed there and in
    /// Exit.
    /// </summary>
    private BattleMenu currentMenu;
    /// <summary>
    /// Shared model cached in Enter; its Menu value decides which panel is shown and which way
    /// OnBack goes.
    /// </summary>
    private BattleMenuModel model;

    //################################
    // IDialog implementation
    //################################

    public override void Enter()
    {
        base.Enter();

        // Refresh
        AchievementManager.Instance.RefreshWeeklyAchievement();
        AchievementManager.Instance.SyncAchievements();

        // Get the model
        model = BattleMenuModel.Instance;
        // The model holds the tint image only while this dialog is open; Exit sets it back to
        // null.
        model.ArenaTint = ArenaTint;

        // Hide the headlines
        Headline.SetActive(false);

        // Close all the battle menus
        // If we do not do this all of them will start up at the same time and things look bad.
        Main.Close();
        Exhibition.Close();
        HeadToHead.Close();
        Challenges.Close();
        Training.Close();
        WBBA.Close();
        WBBAOverivew.Close();
        MultiplayerLounge.Close();


        // Add observers
        model.OnMenuChange += OnMenuChange;

        // Parameter -1 selects the main menu; any other value is cast straight to MenuType, and a
        // value that matches no case in GetBattleMenu falls back to the Main panel.
        if (Parameter == -1)
        {
            model.Menu = BattleMenuModel.MenuType.MENU_MAIN;
        }
        else
        {
            model.Menu = (BattleMenuModel.MenuType)Parameter;
        }
        
        // Setup the Battle Mode
        model.AbilityTypeRequirement = Ability.AbilityType.NONE;
        model.LevelRequirement = 0;
        model.ChallengeRestrictionType = TournamentManager.RestrictionType.None;
        model.WBBASelectedTournament = WBBATournamentType.None;
        model.IsWbbaMatch = false;
        model.WBBAOpponentProfile = null;

        MatchManager.Instance.IsWBBA = false;

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        // Clean up
        model.OnMenuChange -= OnMenuChange;
        // currentMenu is assigned only in OnMenuChange, so Exit expects a menu change to have
        // happened since Enter.
        currentMenu.Close();

        model.ArenaTint = null;

        Exited();
    }

    /// <summary>
    /// Back returns each submenu except the multiplayer lounge to the main menu; from the main menu
    /// it leaves the battle screen.
    /// </summary>
    protected override void OnBack()
    {
        switch(model.Menu)
        {
            case BattleMenuModel.MenuType.MENU_MAIN:
                // Returns to the blade selector if the player came from there; otherwise goes on
                // to the intro state.
                if(GameStateManager.Instance.PreviousState == BaseState.StateType.BLADESELECTOR)
                {
                    GameStateManager.Instance.GoBack();
                }
                else
                {
                    GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.INTRO);
                }
                break;
            case BattleMenuModel.MenuType.MENU_EXHIBITION:
                model.Menu = BattleMenuModel.MenuType.MENU_MAIN;
                break;
            case BattleMenuModel.MenuType.MENU_HEAD_TO_HEAD:
                model.Menu = BattleMenuModel.MenuType.MENU_MAIN;
                break;
            case BattleMenuModel.MenuType.MENU_CHALLENGES:
                model.Menu = BattleMenuModel.MenuType.MENU_MAIN;
                break;
            case BattleMenuModel.MenuType.MENU_TRAINING:
                model.Menu = BattleMenuModel.MenuType.MENU_MAIN;
                break;
            case BattleMenuModel.MenuType.MENU_WBBA:
                model.Menu = BattleMenuModel.MenuType.MENU_MAIN;
                break;
            case BattleMenuModel.MenuType.MENU_WBBA_OVERVIEW:
                model.Menu = BattleMenuModel.MenuType.MENU_MAIN;
                break;
            case BattleMenuModel.MenuType.MENU_MULTIPLAYER_LOUNGE:
                // The lounge connection is dropped first; then a league challenger goes back to
                // the battle league's digital game selection, while every other player returns to
                // the head-to-head menu.
                NetworkConnectionManager.Instance.Disconnect();
                if(BattleMenuModel.Instance.Mode == BattleMenuModel.BattleMode.LEAGUE_CHALLENGER)
                {
                    GameStateManager.Instance.SwitchToState(BaseState.StateType.BATTLE_LEAGUE, (int)BattleLeagueDialog.State.SelectDigitalGame);
                }
                else
                {
                    model.Menu = BattleMenuModel.MenuType.MENU_HEAD_TO_HEAD;
                }
                break;
        }
    }

    //################################
    // Private
    //################################

    private void OnMenuChange(BattleMenuModel.MenuType menuType)
    {
        // Close the last menu
        if (currentMenu != null)
        {
            currentMenu.Close();
        }

        SetHeadline(menuType);

        // Modify the Camera
        FlyByCamera camera = CameraManager.Instance.GetActiveCamera() as FlyByCamera;
        // Only a FlyByCamera is adjusted; for any other active camera the as-cast gives null and
        // this step is skipped. Submenus use the vector (-0.04, 10, 5) and the main menu uses
        // (-0.02, 30, 20), both with the same 0.2 and 0 arguments.
        if (camera != null)
        {
            if (menuType != BattleMenuModel.MenuType.MENU_MAIN)
            {
                camera.ModifyParams(
                    camera.GetCurrentParams(),
                    new Vector3(-0.04f, 10.0f, 5f),
                    0.2f,
                    0f);
            }
            else
            {
                camera.ModifyParams(camera.GetCurrentParams(),
                    new Vector3(-0.02f, 30.0f, 20f),
                    0.2f,
                    0f);
            }
        }

        // Get and setup the new menu
        currentMenu = GetBattleMenu(menuType);
        // Init runs before Open on every switch, including a return to a panel that was opened
        // earlier.
        currentMenu.Init();
        currentMenu.Open();

        // The menu and store buttons are disabled only inside the multiplayer lounge and enabled
        // for every other menu, so leaving the lounge restores them.
        if (menuType == BattleMenuModel.MenuType.MENU_MULTIPLAYER_LOUNGE)
        {
            quickNavigation.MenuButtonEnabled = false;
            playerPanel.StoreButtonEnabled = false;
        }
        else
        {
            quickNavigation.MenuButtonEnabled = true;
            playerPanel.StoreButtonEnabled = true;
        }
    }

    /// <summary>
    /// Maps a menu type to its panel; a value outside the eight cases returns Main rather than
    /// null.
    /// </summary>
    private BattleMenu GetBattleMenu(BattleMenuModel.MenuType menuType)
    {
        switch(menuType)
        {
            case BattleMenuModel.MenuType.MENU_MAIN:
                return Main;
            case BattleMenuModel.MenuType.MENU_EXHIBITION:
                return Exhibition;
            case BattleMenuModel.MenuType.MENU_HEAD_TO_HEAD:
                return HeadToHead;
            case BattleMenuModel.MenuType.MENU_CHALLENGES:
                return Challenges;
            case BattleMenuModel.MenuType.MENU_TRAINING:
                return Training;
            case BattleMenuModel.MenuType.MENU_WBBA:
                return WBBA;
            case BattleMenuModel.MenuType.MENU_WBBA_OVERVIEW:
                return WBBAOverivew;
            case BattleMenuModel.MenuType.MENU_MULTIPLAYER_LOUNGE:
                return MultiplayerLounge;
        }

        return Main;
    }

    /// <summary>
    /// Hides the headline, then shows it with a translated token for the main, exhibition,
    /// head-to-head, challenges, training and WBBA menus; the WBBA overview, the multiplayer lounge
    /// and any other type leave it hidden.
    /// </summary>
    public void SetHeadline(BattleMenuModel.MenuType menuType)
    {
        Headline.SetActive(false);
        switch(menuType)
        {
            case BattleMenuModel.MenuType.MENU_MAIN:
                HeadlineText.text = Translator.Instance.Token("battle_menu_headline_main");
                Headline.SetActive(true);
                break;
            case BattleMenuModel.MenuType.MENU_EXHIBITION:
                HeadlineText.text = Translator.Instance.Token("battle_menu_headline_exhibition");
                Headline.SetActive(true);
                break;
            case BattleMenuModel.MenuType.MENU_HEAD_TO_HEAD:
                HeadlineText.text = Translator.Instance.Token("battle_menu_headline_head_to_head");
                Headline.SetActive(true);
                break;
            case BattleMenuModel.MenuType.MENU_CHALLENGES:
                HeadlineText.text = Translator.Instance.Token("battle_menu_headline_challenge");
                Headline.SetActive(true);
                break;
            case BattleMenuModel.MenuType.MENU_TRAINING:
                HeadlineText.text = Translator.Instance.Token("battle_menu_headline_training");
                Headline.SetActive(true);
                break;
            case BattleMenuModel.MenuType.MENU_WBBA:
                HeadlineText.text = Translator.Instance.Token("wbba_select_headline");
                Headline.SetActive(true);
                break;
            default:
                Headline.SetActive(false);
                break;
        }
    }
}

/*
 * Walks the title screen's exits and the battle menu's sub-menus by calling the same handlers the
 * screens' buttons call. Each test returns to the title with mGame.GoTo, presses a handler, and
 * waits a bounded number of seconds with mGame.Until for the game's state. It then checks which
 * dialogs DialogManager holds and what BattleMenuModel.Instance records. All tests share one
 * StartedGame through the "game" collection, so the model singleton and the open screens carry
 * over from one test to the next. That is why each test starts and ends on the title. Every test
 * also ends by comparing EngineHost.ErrorCount with the value it read on entry.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameScreens;

/// <summary>
/// The title's exits, the battle menu with its exhibition and training sub-menus, a battle's summary
/// and its continue, and training's second try, each from the title through the handlers the
/// screens' buttons call. Then the rules they rest on: back from each menu, the summary's continue
/// per mode. (The single-player setup's random opponent is played in BattleTests.)
/// </summary>
[Collection("game")]
public class MenuTests
{
    /// <summary>
    /// xUnit injects the collection's single started game, so every test here and in OnlineTests
    /// drives the same running game.
    /// </summary>
    readonly StartedGame mGame;

    public MenuTests(StartedGame game)
    {
        mGame = game;
    }

    [Fact]
    public void EachTitleExitLeadsToItsScreenAndThatScreensBackToTheTitle()
    {
        // Baseline for the final assertion: the test fails if any step along the walk raises the
        // engine's error count.
        int errors = EngineHost.ErrorCount;
        mGame.GoTo(BaseState.StateType.INTRO);
        // Each row gives the handler to press on the intro dialog, the state and dialog it must
        // reach, and how to go back. The store is listed twice: once through IntroDialog.OnStore
        // and once through the store button of the PlayerPanel inside the intro, so both entry
        // points are covered.
        var exits = new (Action<IntroDialog> press, BaseState.StateType state, string dialog, Action back)[]
        {
            (d => d.OnBattle(), BaseState.StateType.BATTLE_MENU, "BattleMenuDialog", () => Dialog<BattleMenuDialog>("BattleMenuDialog").Back()),
            (d => d.OnStore(), BaseState.StateType.STORE, "StoreDialog", () => State<StoreState>().GoBack()),
            (d => d.GetComponentInChildren<PlayerPanel>().OnStoreButtonClick(), BaseState.StateType.STORE, "StoreDialog", () => State<StoreState>().GoBack()),
            (d => d.OnProfile(), BaseState.StateType.PLAYER_PROFILE, "PlayerProfileDialog", () => State<PlayerProfileState>().GoBack()),
            (d => d.OnAchievements(), BaseState.StateType.ACHIEVEMENTS, "AchievementsDialog", () => State<AchievementsState>().GoBack()),
            (d => d.OnVideos(), BaseState.StateType.VIDEOS, "VideosDialog", () => State<VideosState>().GoBack()),
            (d => d.OnSinglePlayer(), BaseState.StateType.SINGLEPLAYERSETUP, "SinglePlayerDialog", () => Dialog<SinglePlayerDialog>("SinglePlayerDialog").Back()),
        };
        foreach (var exit in exits)
        {
            // The intro dialog is looked up again on every pass because leaving the title removes
            // it (asserted just below), so a reference kept from an earlier pass would point at a
            // closed dialog.
            exit.press(Dialog<IntroDialog>("Intro"));
            // Screen changes get two seconds; the assertions that follow check both halves of the
            // switch, the old dialog gone and the new one present.
            mGame.Until(() => mGame.State == exit.state, 2f);
            Assert.Null(DialogManager.Instance.GetDialog("Intro"));
            Assert.NotNull(DialogManager.Instance.GetDialog(exit.dialog));
            exit.back();
            mGame.Until(() => mGame.State == BaseState.StateType.INTRO, 2f);
            Assert.Null(DialogManager.Instance.GetDialog(exit.dialog));
            Assert.NotNull(DialogManager.Instance.GetDialog("Intro"));
        }
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void ExhibitionRandomThenRecentOpponentPlayToTheSummaryAndBackToTheExhibitionMenu()
    {
        int errors = EngineHost.ErrorCount;
        mGame.GoTo(BaseState.StateType.INTRO);
        // No exhibition fought yet.
        BattleMenuModel.Instance.OpponentBladeDescription = null;
        BattleMenuDialog menu = OpenBattleMenu();
        Assert.Equal("Battle", menu.HeadlineText.text);

        // A sub-menu opens in place, without a state change: the model's Menu, the headline and
        // the dialog's children all switch, and the main menu's component is gone.
        Click(menu.GetComponentInChildren<BattleMenuMain>(), "exhibition");
        Assert.Equal(BattleMenuModel.MenuType.MENU_EXHIBITION, BattleMenuModel.Instance.Menu);
        Assert.Equal("Exhibition", menu.HeadlineText.text);
        Assert.Null(menu.GetComponentInChildren<BattleMenuMain>());
        Assert.False(menu.GetComponentInChildren<BattleMenuExhibition>().RecentPanel.activeSelf);

        // The random opponent's top level must be between 0 and 2 above the player's current top
        // level; for a player top level of 3, opponents at 3, 4 or 5 pass.
        BeyBlade random = PlayExhibition(menu, "random", BattleMenuModel.BattleMode.EXHIBITION_RANDOM);
        BladeDescription player = PlayerSaveDataManager.Instance.GetBladeDescription(PlayerSaveDataManager.Instance.CurrentBlade);
        Assert.InRange(random.Top.Level - player.TopLevel, 0, 2);

        // Back on the exhibition menu, the last opponent is offered again.
        menu = Dialog<BattleMenuDialog>("BattleMenuDialog");
        // The recent panel only appears once an opponent has been recorded, which the random match
        // just did.
        Assert.True(menu.GetComponentInChildren<BattleMenuExhibition>().RecentPanel.activeSelf);
        // Fighting "recent" must rebuild the same opponent: all three part names and the top level
        // are compared together, so a mismatch in any of them fails.
        BeyBlade recent = PlayExhibition(menu, "recent", BattleMenuModel.BattleMode.EXHIBITION_RECENT);
        Assert.Equal(new[] { random.Top.PartName, random.Middle.PartName, random.Bottom.PartName, random.Top.Level.ToString() },
            new[] { recent.Top.PartName, recent.Middle.PartName, recent.Bottom.PartName, recent.Top.Level.ToString() });

        // The custom opponent is built on its own screen (SelectTests plays it on).
        Click(Dialog<BattleMenuDialog>("BattleMenuDialog").GetComponentInChildren<BattleMenuExhibition>(), "custom");
        mGame.Until(() => mGame.State == BaseState.StateType.CHOOSEOPPONENT, 2f);
        Assert.Equal(BattleMenuModel.BattleMode.EXHIBITION_CUSTOM, BattleMenuModel.Instance.Mode);
        mGame.GoTo(BaseState.StateType.INTRO);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    /// <summary>
    /// Presses an exhibition choice, selects the current blade and the arena shown, plays the match
    /// to its summary and continues; returns the opponent fought.
    /// </summary>
    BeyBlade PlayExhibition(BattleMenuDialog menu, string choice, BattleMenuModel.BattleMode mode)
    {
        // Drives one exhibition end to end: choice, blade select, arena confirm, the engine-played
        // match, the summary, and continue. The opponent is read at BATTLEINTRO, before the match
        // starts.
        Click(menu.GetComponentInChildren<BattleMenuExhibition>(), choice);
        mGame.Until(() => mGame.State == BaseState.StateType.SELECT_BLADE, 2f);
        Assert.Equal(mode, BattleMenuModel.Instance.Mode);
        // Half a second of frames runs before the blade select handler is called; every blade
        // select in these tests waits the same way.
        mGame.Frames(0.5f);
        Dialog<BladeSelectDialog>("BladeSelectDialog").OnSelectBlade();
        mGame.Until(() => mGame.State == BaseState.StateType.SELECT_ARENA, 2f);
        Dialog<ArenaSelectDialog>("ArenaSelectDialog").Menu.OnConfirmClick();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLEINTRO, 2f);
        BeyBlade opponent = BladeManager.Instance.GetRemoteBlade();
        // Coins are read before the match so that the difference afterwards is exactly what the
        // match paid.
        int coins = PlayerSaveDataManager.Instance.GetNumPoints();

        // The whole match is played by the engine, hence the 400-second bound.
        mGame.Until(() => MatchResultModel.Instance.results != null && MatchResultModel.Instance.results.IsOpen, 400f);
        // The summary shows the coins the save was paid.
        Assert.Equal("+" + (PlayerSaveDataManager.Instance.GetNumPoints() - coins).ToString("#,##0"), MatchResultModel.Instance.results.CoinBonusPanel.valueText.text);
        // The continue button is found by name under the summary, and the test waits up to 30
        // seconds for it to become active before pressing continue.
        GameObject continueButton = MatchResultModel.Instance.results.transform.Find("continueButton").gameObject;
        mGame.Until(() => continueButton.activeSelf, 30f);
        Dialog<MatchResultsDialog>("MatchResultsDialog").Continue();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU, 2f);
        // An exhibition's continue returns to the exhibition sub-menu, not to the main battle
        // menu, which is why the caller can press the next exhibition choice directly.
        Assert.Equal(BattleMenuModel.MenuType.MENU_EXHIBITION, BattleMenuModel.Instance.Menu);
        return opponent;
    }

    [Fact]
    public void InstantBattleSummaryContinuesToTheTitleOnceItsContinueShows()
    {
        int errors = EngineHost.ErrorCount;
        mGame.GoTo(BaseState.StateType.INTRO);
        // An instant battle goes from the title straight into a match, with no menu or select
        // screens, and is awaited as a whole match.
        Dialog<IntroDialog>("Intro").OnInstantBattle();
        mGame.Until(() => MatchResultModel.Instance.results != null && MatchResultModel.Instance.results.IsOpen, 400f);
        MatchResultsScreen summary = MatchResultModel.Instance.results;
        GameObject continueButton = summary.transform.Find("continueButton").gameObject;
        mGame.Until(() => continueButton.activeSelf, 30f);

        Dialog<MatchResultsDialog>("MatchResultsDialog").Continue();
        mGame.Until(() => mGame.State == BaseState.StateType.INTRO, 2f);
        Assert.Null(DialogManager.Instance.GetDialog("MatchResultsDialog"));
        // Unity's overloaded == makes a destroyed MatchResultsScreen compare equal to null, which
        // Assert.Null would not detect; this checks that the summary object itself was destroyed.
        Assert.True(summary == null);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void TrainingTypeGoesToBladeSelectAndTrainingFightsToASecondTry()
    {
        int errors = EngineHost.ErrorCount;
        mGame.GoTo(BaseState.StateType.INTRO);
        BattleMenuDialog menu = OpenBattleMenu();
        Click(menu.GetComponentInChildren<BattleMenuMain>(), "training");
        Assert.Equal("Training", menu.HeadlineText.text);
        // The training choice id sets both the TRAINING mode and the ability the blade select
        // requires.
        Click(menu.GetComponentInChildren<BattleMenuTraining>(), "defend");
        mGame.Until(() => mGame.State == BaseState.StateType.SELECT_BLADE, 2f);
        Assert.Equal(BattleMenuModel.BattleMode.TRAINING, BattleMenuModel.Instance.Mode);
        Assert.Equal(Ability.AbilityType.DEFEND, BattleMenuModel.Instance.AbilityTypeRequirement);

        mGame.Frames(0.5f);
        Dialog<BladeSelectDialog>("BladeSelectDialog").OnSelectBlade();
        mGame.Until(() => mGame.State == BaseState.StateType.TRAINING, 2f);
        Assert.Equal(Ability.AbilityType.DEFEND, TrainingState.CurrentType);
        Dialog<TrainingDialog>("TrainingDialog").OnBattle();
        // A tenth of a second after the training battle starts, the remote blade's top must
        // already be "Valkyrie".
        mGame.Frames(0.1f);
        Assert.Equal("Valkyrie", BladeManager.Instance.GetRemoteBlade().Top.PartName);
        // The training match is played out and must return to the TRAINING state, now on its
        // second try.
        mGame.Until(() => mGame.State == BaseState.StateType.TRAINING, 400f);
        Assert.True(State<TrainingState>().IsSecondTry());

        // Back from training returns to the battle menu on the training sub-menu, with its
        // component shown.
        Dialog<TrainingDialog>("TrainingDialog").Back();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU, 2f);
        Assert.Equal(BattleMenuModel.MenuType.MENU_TRAINING, BattleMenuModel.Instance.Menu);
        Assert.NotNull(Dialog<BattleMenuDialog>("BattleMenuDialog").GetComponentInChildren<BattleMenuTraining>());
        mGame.GoTo(BaseState.StateType.INTRO);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void BackFromASubMenuGoesToMainAndFromMainToTheTitle()
    {
        int errors = EngineHost.ErrorCount;
        mGame.GoTo(BaseState.StateType.INTRO);
        BattleMenuDialog menu = OpenBattleMenu();
        // Every sub-menu must return to the main menu on Back, with the main headline restored.
        foreach (string id in new[] { "exhibition", "training", "challenges", "headToHead" })
        {
            Click(menu.GetComponentInChildren<BattleMenuMain>(), id);
            Assert.NotEqual(BattleMenuModel.MenuType.MENU_MAIN, BattleMenuModel.Instance.Menu);
            // Six tenths of a second of frames run between opening a sub-menu and pressing Back.
            mGame.Frames(0.6f);
            // Back is synchronous here: the model reads MENU_MAIN immediately, with no waiting
            // before the assertion.
            menu.Back();
            Assert.Equal(BattleMenuModel.MenuType.MENU_MAIN, BattleMenuModel.Instance.Menu);
            Assert.NotNull(menu.GetComponentInChildren<BattleMenuMain>());
            Assert.Equal("Battle", menu.HeadlineText.text);
        }
        // Entered on a sub-menu, as a battle's continue does: back twice.
        menu.Back();
        mGame.Until(() => mGame.State == BaseState.StateType.INTRO, 2f);
        // GoTo with the menu type as its argument enters the battle menu directly on the
        // exhibition sub-menu, the way a battle's continue does; leaving it then takes one Back to
        // main and a second Back to the title.
        mGame.GoTo(BaseState.StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_EXHIBITION);
        menu = Dialog<BattleMenuDialog>("BattleMenuDialog");
        Assert.NotNull(menu.GetComponentInChildren<BattleMenuExhibition>());
        menu.Back();
        Assert.NotNull(menu.GetComponentInChildren<BattleMenuMain>());
        menu.Back();
        mGame.Until(() => mGame.State == BaseState.StateType.INTRO, 2f);
        Assert.Null(DialogManager.Instance.GetDialog("BattleMenuDialog"));
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void SummaryContinueLeadsToTheModesScreen()
    {
        int errors = EngineHost.ErrorCount;
        // (An exhibition goes back to the exhibition menu: see the exhibition test.)
        mGame.GoTo(BaseState.StateType.INTRO);
        // A league match goes to the league's results of the match.
        BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.LEAGUE_EXHIBITION;
        // The mode is set before the results screen is reached, and continue routes by it: a
        // league mode leads to the league screen.
        ContinueFromResults(BaseState.StateType.BATTLE_LEAGUE);
        BattleLeagueDigitalResults results = Dialog<BattleLeagueDialog>("BattleLeagueDialog").GetComponentInChildren<BattleLeagueDigitalResults>();
        // The league's digital results must show one of the three listed point totals.
        Assert.Contains(results.TotalPoints, new[] { 300, 60, 150 });

        // The title chooses no mode, so a battle begun there (after an exhibition) goes back to it.
        BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.EXHIBITION_RECENT;
        mGame.GoTo(BaseState.StateType.INTRO);
        ContinueFromResults(BaseState.StateType.INTRO);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    /// <summary>
    /// Jumps straight to RESULTS with no match played and calls the state's Continue, so only the
    /// routing by the current mode is exercised. The wait is bounded at two seconds.
    /// </summary>
    void ContinueFromResults(BaseState.StateType expected)
    {
        mGame.GoTo(BaseState.StateType.RESULTS);
        State<BattleResultsState>().Continue();
        mGame.Until(() => mGame.State == expected, 2f);
    }

    /// <summary>
    /// Requires the intro dialog to be open, so every caller goes to INTRO first.
    /// </summary>
    BattleMenuDialog OpenBattleMenu()
    {
        Dialog<IntroDialog>("Intro").OnBattle();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU, 2f);
        return Dialog<BattleMenuDialog>("BattleMenuDialog");
    }
}

/*
 * Drives the game's challenge, weekly and WBBA flows end to end through the shared StartedGame
 * fixture. Each test moves to a screen state, calls the handlers the buttons call, and steps
 * frames with Play until a target state, recording each state change so screens can be counted.
 * Battles are decided by zeroing the active loser's hit points or spin, so the outcome does not
 * depend on the physics. The helpers all work on the PlayerSaveDataManager singleton:
 * SaveChallenge and EnterChallenge set up a challenge as the list would, PartXP snapshots part XP,
 * and RestoreXP takes back whatever a run added. Every test compares EngineHost.ErrorCount before
 * and after, so an error logged anywhere in a flow fails it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LocalyticsUnity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameScreens;

/// <summary>
/// The challenges and the weekly tournament, a new blade-type challenge, and the WBBA event, each
/// from the title through the handlers the screens' buttons call. Then the rules they rest on: a
/// lost run's place and prize, the prize paid once, the requirement check, a completed weekly, and
/// WBBA scoring to the run's end. Battles are won or lost by putting the loser out through the
/// blades' own round logic (no hit points left is a burst; no spin left is not).
/// </summary>
[Collection("game")]
public class TournamentTests
{
    /// <summary>
    /// The running game is shared by every test in the "game" collection. Mode, coins, XP and saved
    /// tournaments left by one test are seen by the next, which is why each test returns to INTRO
    /// and restores XP.
    /// </summary>
    readonly StartedGame mGame;

    /// <summary>
    /// xUnit passes in the collection fixture here, so no test starts the game itself.
    /// </summary>
    public TournamentTests(StartedGame game)
    {
        mGame = game;
    }

    [Fact]
    public void AChallengeIsListedWonToItsResultsAndThenOver()
    {
        // Error count before the flow; the last assertion requires that no new error was logged
        // during the whole test.
        int errors = EngineHost.ErrorCount;
        mGame.GoTo(BaseState.StateType.INTRO);
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        // Selects the first slot so GetBladeDescription(save.CurrentBlade) below reads the blade
        // that blade select left current.
        save.CurrentBlade = 0;
        // Tops up the coins so the entry fee, checked below as 1,500, can be paid whatever earlier
        // tests left.
        save.ModifyPoints(2000);
        // Overwrites slot Challenge2 with a spirit-restricted challenge of three opponents, which
        // the list then shows in its third row.
        Tournament challenge = SaveChallenge(2, TournamentManager.RestrictionType.Spirit, true);
        BattleMenuDialog menu = OpenBattleMenu();
        Click(menu.GetComponentInChildren<BattleMenuMain>(), "challenges");
        Assert.Equal("Challenges", menu.HeadlineText.text);

        // The weekly first, then the challenges: title, requirement and entry cost.
        BattleMenuChallenges list = menu.GetComponentInChildren<BattleMenuChallenges>();
        // Row 0 of the list is the weekly tournament, so its texts are compared with the saved
        // WeeklyTournament record.
        Tournament weekly = save.LoadTournament("WeeklyTournament");
        Assert.Equal(weekly.GenerateTitle(" "), list.TitleTexts[0].text);
        Assert.Equal(weekly.GenerateRequirementDescription(), list.RequirementTexts[0].text);
        Assert.Equal("2,000", list.CostTexts[0].text);
        Assert.Equal(challenge.GenerateTitle(" "), list.TitleTexts[2].text);
        // A spirit requirement is shown as the spirit's name in upper case.
        Assert.Equal(challenge.requiredSpirit.ToUpper(), list.RequirementTexts[2].text);
        Assert.Equal("1,500", list.CostTexts[2].text);
        Assert.False(list.CompletedMarks[2].activeSelf);

        // Balance after the top-up, so the fee and the prize can be checked as exact differences.
        int coins = save.GetNumPoints();
        // Click presses the child button named by the challenge id, as a tap on that row would.
        Click(list, "2");
        mGame.Until(() => mGame.State == BaseState.StateType.SELECT_BLADE, 2f);
        BattleMenuModel model = BattleMenuModel.Instance;
        Assert.Equal(BattleMenuModel.BattleMode.CHALLENGE, model.Mode);
        Assert.Equal(2, model.SelectedChallenge.id);
        Assert.Equal(TournamentManager.RestrictionType.Spirit, model.ChallengeRestrictionType);
        Assert.Equal(challenge.requiredSpirit, model.RequiredBlade);

        // Half a second of frames lets the blade list lay out before OnSelectBlade reads it, as
        // Panels does.
        mGame.Frames(0.5f);
        Dialog<BladeSelectDialog>("BladeSelectDialog").OnSelectBlade();
        // The fee is taken when the blade is selected, not when the row is clicked.
        Assert.Equal(coins - 1500, save.GetNumPoints());
        BladeDescription blade = save.GetBladeDescription(save.CurrentBlade);
        // Under a spirit restriction, the blade left current must have a top of the named spirit.
        Assert.Equal(challenge.requiredSpirit, BladeManager.Instance.GetTopPartName(blade.Top.ObjectName));
        // XP is snapshotted before any battle, both to check the payout and for RestoreXP.
        int[] xp = PartXP(blade);

        // The boss comes after the three opponents, each match announced in between.
        List<BaseState.StateType> states = Play(() => mGame.State == BaseState.StateType.TOURNAMENTRESULTS, 600f, true);
        // Play records a state each time it is entered again, so four progress screens and four
        // intros mean three opponents plus the boss.
        Assert.Equal(4, states.Count(s => s == BaseState.StateType.TOURNAMENTPROGRESS));
        Assert.Equal(4, states.Count(s => s == BaseState.StateType.BATTLEINTRO));
        TournamentResultsDialog results = Dialog<TournamentResultsDialog>("TournamentResultsDialog");
        // First place shows +6,400 coins and +8,000 XP; the next two checks confirm that the save
        // was paid exactly these amounts.
        Assert.Equal(new[] { "1", "+6,400", "+8,000" }, new[] { results.PlaceText.text, results.CoinsText.text, results.XPText.text });
        Assert.Equal(coins - 1500 + 6400, save.GetNumPoints());
        // Each of the three parts gains the XP shown on the dialog.
        Assert.Equal(xp.Select(x => x + 8000), PartXP(blade));
        // Field reads the private trophy scene by reflection; it is active for a won run.
        Assert.True(Field<TournamentResultsScene>(State<TournamentResultsState>(), "trophyScene").gameObject.activeSelf);
        // The challenge is already marked completed while its results are on screen.
        Assert.True(save.LoadTournament("Challenge2").completed);

        // Continuing closes the results dialog and opens the match summary, which repeats the coin
        // bonus.
        results.OnContinueClick();
        mGame.Until(SummaryIsOpen, 2f);
        MatchResultsScreen summary = MatchResultModel.Instance.results;
        Assert.Equal("+6,400", summary.CoinBonusPanel.valueText.text);
        Assert.Null(DialogManager.Instance.GetDialog("TournamentResultsDialog"));
        GameObject continueButton = summary.transform.Find("continueButton").gameObject;
        // Waits up to 30 seconds for the summary's continue button to become active before
        // pressing it.
        mGame.Until(() => continueButton.activeSelf, 30f);
        Dialog<MatchResultsDialog>("MatchResultsDialog").Continue();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU, 2f);

        // Over: no tournament in progress, and the completed challenge is replaced by a new one.
        Assert.Equal(BattleMenuModel.MenuType.MENU_CHALLENGES, model.Menu);
        // Unity's overloaded equality makes a destroyed component equal null, so this checks that
        // the summary was destroyed on leaving.
        Assert.True(summary == null);
        Assert.Null(MatchManager.Instance.GetCurrentTournament());
        // -1 is the saved round when no tournament is in progress.
        Assert.Equal(-1, save.GetLastKnownTournamentRound());
        // The completed slot has been replaced by a newly generated challenge, so its flag is
        // clear again.
        Assert.False(save.LoadTournament("Challenge2").completed);
        Assert.False(Dialog<BattleMenuDialog>("BattleMenuDialog").GetComponentInChildren<BattleMenuChallenges>().CompletedMarks[2].activeSelf);

        // Takes back the 8,000 XP per part so later tests see the blade at its former level.
        RestoreXP(blade, xp);
        mGame.GoTo(BaseState.StateType.INTRO);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void ANewBladeTypeChallengeIsMetByABladeOfTheTypeItNames()
    {
        int errors = EngineHost.ErrorCount;
        mGame.GoTo(BaseState.StateType.INTRO);
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        save.CurrentBlade = 0;
        BattleMenuDialog menu = OpenBattleMenu();
        // Localised text that a BALANCED-type requirement shows in the list, used to recognise
        // such a challenge.
        string balance = Translator.Instance.Token("tournament_requirement_balance");
        BattleMenuChallenges list = null;
        // Challenge 1 completed each time, so the list makes a new one in its place, until it is one
        // of balance types.
        for (int i = 0; i < 200 && (list == null || list.RequirementTexts[1].text != balance); i++)
        {
            // Leaving the list before the next pass makes the next click on challenges rebuild it.
            if (list != null)
            {
                menu.Back();
            }
            // Slot 1 is marked complete before each opening, so each pass shows a freshly
            // generated challenge.
            TournamentManager.Instance.MarkTournamentComplete(1);
            Click(menu.GetComponentInChildren<BattleMenuMain>(), "challenges");
            list = menu.GetComponentInChildren<BattleMenuChallenges>();
        }
        // Fails if 200 regenerations never produced a balance-type challenge.
        Assert.Equal(balance, list.RequirementTexts[1].text);

        Click(list, "1");
        mGame.Until(() => mGame.State == BaseState.StateType.SELECT_BLADE, 2f);
        // Clicking the row copies the type requirement into the model, and the saved challenge
        // carries the same type.
        Assert.Equal(Ability.AbilityType.BALANCED, BattleMenuModel.Instance.AbilityTypeRequirement);
        Assert.Equal(Ability.AbilityType.BALANCED, save.LoadTournament("Challenge1").requiredType);
        BladeSelectDialog dialog = Dialog<BladeSelectDialog>("BladeSelectDialog");
        BladeSelectPanel[] panels = Panels(dialog);
        // Each panel's compatibility must equal exactly whether its blade is BALANCED: no extra
        // and no missing panels.
        Assert.Equal(panels.Select(p => p.BladeAbility == Ability.AbilityType.BALANCED), panels.Select(p => p.IsCompatible));
        // At least one owned blade qualifies, so the select button slides open.
        Assert.Contains(panels, p => p.IsCompatible);
        Assert.True(dialog.SelectButtonSlide.IsOpen);

        // Backing out of blade select returns to the challenges menu, not to the main battle menu.
        dialog.OnBackClick();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU, 2f);
        Assert.Equal(BattleMenuModel.MenuType.MENU_CHALLENGES, BattleMenuModel.Instance.Menu);
        mGame.GoTo(BaseState.StateType.INTRO);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void AnAvailableSpiritChallengeNamesASpiritWhenNoBladeIsOwned()
    {
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        // Keeps the real slot list so the finally block restores it even when the assertion fails.
        List<PlayerSaveDataManager.BladeSlot> slots = save.mBladeSlots;
        // An empty slot list means the player owns no blade at all.
        save.mBladeSlots = new List<PlayerSaveDataManager.BladeSlot>();
        try
        {
            // Even with nothing owned, a spirit challenge generated with available set to true
            // must still name a spirit.
            Tournament challenge = TournamentManager.Instance.GenerateTournament(TournamentManager.RestrictionType.Spirit, true, false);
            Assert.False(string.IsNullOrEmpty(challenge.requiredSpirit));
        }
        finally
        {
            save.mBladeSlots = slots;
        }
    }

    [Fact]
    public void AWBBARunIsEnteredFromTheBattleMenuAndItsBattleScored()
    {
        int errors = EngineHost.ErrorCount;
        mGame.GoTo(BaseState.StateType.INTRO);
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        save.CurrentBlade = 0;
        // As an earlier battle's win leaves the last results.
        typeof(PlayerSaveDataManager).GetField("mLastPoints", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(save, 500);
        int coins = save.GetNumPoints();
        BattleMenuDialog menu = OpenBattleMenu();
        Click(menu.GetComponentInChildren<BattleMenuMain>(), "wbba");
        Assert.Equal(BattleMenuModel.MenuType.MENU_WBBA, BattleMenuModel.Instance.Menu);
        Assert.Equal("WBBA Tournaments", menu.HeadlineText.text);
        Click(menu.GetComponentInChildren<BattleMenuWBBA>(), "daily");
        mGame.Until(() => mGame.State == BaseState.StateType.SELECT_BLADE, 2f);
        Assert.Equal(BattleMenuModel.BattleMode.WBBA, BattleMenuModel.Instance.Mode);

        mGame.Frames(0.5f);
        Dialog<BladeSelectDialog>("BladeSelectDialog").OnSelectBlade();
        EnterWBBATournamentDialog enter = Dialog<EnterWBBATournamentDialog>("EnterWBBATournamentDialog");
        // A daily run is shown as five battles over one day.
        Assert.Equal(new[] { "DAILY", "5", "1" }, new[] { enter.TypeText.text, enter.BattlesText.text, enter.DaysText.text });
        enter.OnConfirmClick();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU, 2f);
        Assert.Equal(BattleMenuModel.MenuType.MENU_WBBA_OVERVIEW, BattleMenuModel.Instance.Menu);
        Assert.Null(DialogManager.Instance.GetDialog("EnterWBBATournamentDialog"));
        Assert.True(save.HasActiveWBBATournament);
        // A new SaveLoadManager reads the written save, so this checks the stored MaxBattles and
        // not only the in-memory run.
        Assert.Equal(5, new SaveLoadManager().GetSaveLoadFile().GetSaveLoadRecord("WBBATournament", false).GetSaveLoadField("MaxBattles", false).Integer);
        // Localytics.Events records the analytics events, so the entry event's type attribute can
        // be read back.
        Assert.Equal("Daily", Localytics.Events.Last(e => e.Name == "WBBAEventEntered").Attributes["EventType"]);
        BattleMenuWBBAOverview overview = Dialog<BattleMenuDialog>("BattleMenuDialog").GetComponentInChildren<BattleMenuWBBAOverview>();
        // A new run starts at 0 points and 0 of 5 battles.
        Assert.Equal(new[] { "0", "0/5" }, new[] { overview.PointsText.text, overview.BattlesText.text });

        // A hard opponent, two levels above the player's first-level blade, beaten by bursts.
        Click(overview, "hard");
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLEINTRO, 2f);
        // Choosing an opponent sets the match to WBBA at the chosen difficulty.
        Assert.True(MatchManager.Instance.IsWBBA);
        Assert.Equal(WBBATournamentManager.WBBAOpponentDifficulty.HARD, MatchManager.Instance.GetWBBAOpponentDifficulty());
        Assert.NotNull(BattleMenuModel.Instance.WBBAOpponentProfile);
        Assert.Equal(3, BladeManager.Instance.GetRemoteBlade().Top.Level);
        // Wins the WBBA battle by a burst and stops at the match summary.
        Play(SummaryIsOpen, 400f, true);
        WBBATournamentData run = WBBATournamentManager.Instance.ActiveTournament;
        // A hard win by a burst scores 350 points and counts one win.
        Assert.Equal(new[] { 1, 350 }, new[] { run.Wins, run.Points });
        MatchResultsScreen summary = MatchResultModel.Instance.results;
        // A WBBA win pays no coins: the summary shows +0 and the balance is the one read before
        // entering.
        Assert.Equal("+0", summary.CoinBonusPanel.valueText.text);
        Assert.Equal(coins, save.GetNumPoints());

        GameObject continueButton = summary.transform.Find("continueButton").gameObject;
        mGame.Until(() => continueButton.activeSelf, 30f);
        Dialog<MatchResultsDialog>("MatchResultsDialog").Continue();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU, 2f);
        overview = Dialog<BattleMenuDialog>("BattleMenuDialog").GetComponentInChildren<BattleMenuWBBAOverview>();
        // The overview is fetched again after the battle and now shows the scored points and one
        // battle of five.
        Assert.Equal(new[] { "350", "1/5" }, new[] { overview.PointsText.text, overview.BattlesText.text });
        // The WBBA flag is cleared once the battle is over, so the next battle is not scored as
        // part of the run.
        Assert.False(MatchManager.Instance.IsWBBA);

        // Ends the run so later tests start with no active WBBA tournament.
        WBBATournamentManager.Instance.EndTournament();
        mGame.GoTo(BaseState.StateType.INTRO);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void ALostRunPaysTheLastPlaceOnceAndALaterBattleIsOrdinary()
    {
        int errors = EngineHost.ErrorCount;
        // StartChallenge enters a three-opponent challenge and pays its fee before the balance is
        // read.
        PlayerSaveDataManager save = StartChallenge(out BladeDescription blade, out int[] xp);
        int coins = save.GetNumPoints();

        // Out in the first match: last place of five.
        List<BaseState.StateType> states = Play(() => mGame.State == BaseState.StateType.TOURNAMENTRESULTS, 300f, false);
        // Exactly one battle intro: a loss ends the run without the later matches.
        Assert.Equal(1, states.Count(s => s == BaseState.StateType.BATTLEINTRO));
        TournamentResultsDialog results = Dialog<TournamentResultsDialog>("TournamentResultsDialog");
        // Fifth of five pays +240 coins and +800 XP.
        Assert.Equal(new[] { "5", "+240", "+800" }, new[] { results.PlaceText.text, results.CoinsText.text, results.XPText.text });
        // The balance rises by the prize exactly once; the ordinary battle below shows that no
        // second payment follows.
        Assert.Equal(coins + 240, save.GetNumPoints());
        Assert.Equal(xp.Select(x => x + 800), PartXP(blade));
        results.OnContinueClick();
        mGame.Until(SummaryIsOpen, 2f);
        Dialog<MatchResultsDialog>("MatchResultsDialog").Continue();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU, 2f);

        mGame.GoTo(BaseState.StateType.INTRO);
        // A battle started from the title after the run must not be scored as a tournament match.
        PlayAnOrdinaryBattle(save);
        RestoreXP(blade, xp);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void QuittingATournamentBattleForfeitsItAndALaterBattleIsOrdinary()
    {
        int errors = EngineHost.ErrorCount;
        PlayerSaveDataManager save = StartChallenge(out BladeDescription blade, out int[] xp);
        // The 60-second wait covers the screens before the first battle.
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE, 60f);
        // Invokes the quit button's onClick listeners, as a tap would.
        Dialog<BattleDialog>("BattleDialog").quitButton.onClick.Invoke();
        mGame.Until(() => mGame.State == BaseState.StateType.INTRO, 2f);
        // Quitting forfeits the run: no current tournament and no saved round remain.
        Assert.Null(MatchManager.Instance.GetCurrentTournament());
        Assert.Equal(-1, save.GetLastKnownTournamentRound());
        PlayAnOrdinaryBattle(save);
        RestoreXP(blade, xp);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void AWinOverALowerTopShowsTheCoinsItPays()
    {
        int errors = EngineHost.ErrorCount;
        mGame.GoTo(BaseState.StateType.INTRO);
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        save.CurrentBlade = 0;
        BladeDescription blade = save.GetBladeDescription(0);
        int[] xp = PartXP(blade);
        // The blade's top at the second level, against a built opponent all at the first.
        save.GetBladeDatabase().AddExperiencePoints(blade.Top.ObjectName, BladeManager.BladePartType.TOP, PlayerSaveDataManager.kExpLevels[1] - xp[0]);
        // As the exhibition menu does for a custom opponent.
        SelectTests.SetMode(BattleMenuModel.BattleMode.EXHIBITION_CUSTOM);
        mGame.GoTo(BaseState.StateType.CHOOSEOPPONENT);
        // Continues with the opponent the dialog offers by default.
        Dialog<ChooseOpponentDialog>("ChooseOpponentDialog").OnContinueClick();
        mGame.Until(() => mGame.State == BaseState.StateType.SELECT_BLADE, 2f);
        mGame.Frames(0.5f);
        Dialog<BladeSelectDialog>("BladeSelectDialog").OnSelectBlade();
        mGame.Until(() => mGame.State == BaseState.StateType.SELECT_ARENA, 2f);
        // Confirming the arena starts the battle.
        Dialog<ArenaSelectDialog>("ArenaSelectDialog").Menu.OnConfirmClick();
        int coins = save.GetNumPoints();
        Play(SummaryIsOpen, 400f, true);
        // Both values are read while the summary is open, but asserted only after RestoreXP, so a
        // failing check still leaves the blade's level restored.
        string[] paidAndShown = { "+" + (save.GetNumPoints() - coins), MatchResultModel.Instance.results.CoinBonusPanel.valueText.text };
        mGame.GoTo(BaseState.StateType.INTRO);
        RestoreXP(blade, xp);
        // A win over a lower-level top pays kPointsPerBullyWin, and the summary shows that same
        // amount.
        Assert.Equal(new[] { "+" + PlayerSaveDataManager.kPointsPerBullyWin, "+" + PlayerSaveDataManager.kPointsPerBullyWin }, paidAndShown);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void ATournamentLeftWhenTheProgramClosedGoesOnFromTheChallengesMenuAtItsRound()
    {
        int errors = EngineHost.ErrorCount;
        PlayerSaveDataManager save = StartChallenge(out BladeDescription blade, out int[] xp);
        // Wins until the progress screen for round 1, after the first opponent is beaten.
        Play(() => mGame.State == BaseState.StateType.TOURNAMENTPROGRESS && MatchManager.Instance.GetTournamentRound() == 1, 300f, true);
        Tournament tournament = MatchManager.Instance.GetCurrentTournament();
        int coins = save.GetNumPoints();

        // The program closes: what it held in memory is gone, the save stays.
        mGame.GoTo(BaseState.StateType.INTRO);
        // Clears MatchManager's private static instance by reflection, so the run is no longer
        // held in memory and only the saved round remains.
        typeof(MatchManager).GetField("s_Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        // Resets the menu mode as a fresh start would leave it.
        BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.NONE;
        // The saved round survives what was cleared.
        Assert.Equal(1, save.GetLastKnownTournamentRound());

        Click(OpenBattleMenu().GetComponentInChildren<BattleMenuMain>(), "challenges");
        // Opening challenges resumes straight into the battle intro, without showing the list.
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLEINTRO, 10f);
        Assert.Equal(1, MatchManager.Instance.GetTournamentRound());
        Assert.Equal(tournament.GenerateTitle(" "), MatchManager.Instance.GetCurrentTournament().GenerateTitle(" "));
        // The opponent faced is the second one, index 1, the round that was saved.
        Assert.Equal(BladeManager.Instance.GetTopPartName(tournament.GetOpponents()[1].Top.ObjectName), BladeManager.Instance.GetRemoteBlade().Top.PartName);
        // Resuming charges no fee again.
        Assert.Equal(coins, save.GetNumPoints());

        // Passing null leaves no current tournament, so later tests do not resume this run.
        MatchManager.Instance.StartTournament(null);
        mGame.GoTo(BaseState.StateType.INTRO);
        RestoreXP(blade, xp);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void OnlyATournamentABladeMeetsAndThatIsNotCompletedCanBeEntered()
    {
        int errors = EngineHost.ErrorCount;
        mGame.GoTo(BaseState.StateType.INTRO);
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        int coins = save.GetNumPoints();
        // As the results of a weekly tournament leave it.
        TournamentManager.Instance.GetWeeklyTournament();
        TournamentManager.Instance.MarkTournamentComplete(0);
        BattleMenuDialog menu = OpenBattleMenu();
        Click(menu.GetComponentInChildren<BattleMenuMain>(), "challenges");
        BattleMenuChallenges list = menu.GetComponentInChildren<BattleMenuChallenges>();
        Assert.True(list.CompletedMarks[0].activeSelf);
        // The mode is reset to NONE so that an unchanged mode afterwards proves the click was
        // ignored.
        BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.NONE;
        Click(list, "0");
        // After a second the game is still in the battle menu: a completed tournament cannot be
        // entered.
        mGame.Frames(1f);
        Assert.Equal(BaseState.StateType.BATTLE_MENU, mGame.State);
        Assert.Equal(BattleMenuModel.BattleMode.NONE, BattleMenuModel.Instance.Mode);

        // Challenge 4 names a spirit the player lacks, challenge 5 a level above the best blade's:
        // no blade is selectable, so nothing is paid.
        foreach (string id in new[] { "4", "5" })
        {
            // The dialog is fetched again on each pass because the menu is reopened on returning
            // from blade select.
            Click(Dialog<BattleMenuDialog>("BattleMenuDialog").GetComponentInChildren<BattleMenuChallenges>(), id);
            mGame.Until(() => mGame.State == BaseState.StateType.SELECT_BLADE, 2f);
            BladeSelectDialog dialog = Dialog<BladeSelectDialog>("BladeSelectDialog");
            // No panel is compatible, so the select button stays closed and OnSelectBlade cannot
            // be reached to charge a fee.
            Assert.All(Panels(dialog), p => Assert.False(p.IsCompatible));
            Assert.False(dialog.SelectButtonSlide.IsOpen);
            dialog.OnBackClick();
            mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU, 2f);
        }
        // Neither attempt took any coins.
        Assert.Equal(coins, save.GetNumPoints());
        mGame.GoTo(BaseState.StateType.INTRO);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void AWBBAWinWithoutABurstScoresItsDifficultyAndTheLastBattleEndsTheRun()
    {
        int errors = EngineHost.ErrorCount;
        mGame.GoTo(BaseState.StateType.INTRO);
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        save.CurrentBlade = 0;
        // As the enter dialog starts a run; four of its five battles drawn.
        WBBATournamentManager manager = WBBATournamentManager.Instance;
        // Starts a daily run directly with blade 0, skipping the enter dialog.
        manager.EnterTournament(WBBATournamentType.Daily, save.GetBladeDescription(0));
        for (int i = 0; i < 4; i++)
        {
            // Four draws leave only the fifth and last battle.
            manager.AddPlayerDraw();
        }
        // The extra argument opens the battle menu directly on the WBBA overview.
        mGame.GoTo(BaseState.StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_WBBA_OVERVIEW);
        Click(Dialog<BattleMenuDialog>("BattleMenuDialog").GetComponentInChildren<BattleMenuWBBAOverview>(), "easy");
        // With burst set to false the loser's spin is zeroed instead, so the win is not a burst.
        Play(SummaryIsOpen, 400f, true, false);
        Assert.Equal(0, MatchManager.Instance.GetPlayer1BurstWins());
        // An easy win without a burst scores 100 points, and the fifth battle completes the run.
        Assert.Equal(100, manager.ActiveTournament.Points);
        Assert.True(manager.ActiveTournament.Complete);

        // The run is over: its results, then the battle menu, where a new run can be entered.
        MatchResultsScreen summary = MatchResultModel.Instance.results;
        GameObject continueButton = summary.transform.Find("continueButton").gameObject;
        mGame.Until(() => continueButton.activeSelf, 30f);
        Dialog<MatchResultsDialog>("MatchResultsDialog").Continue();
        // After the last battle, continuing leads to the WBBA results instead of the battle menu.
        mGame.Until(() => mGame.State == BaseState.StateType.WBBA_RESULTS, 2f);
        WBBAResultsDialog results = Dialog<WBBAResultsDialog>("WBBAResultsDialog");
        // One win, no losses and the four draws added above.
        Assert.Equal(new[] { "100", "1", "0", "4" }, new[] { results.PointsText.text, results.WinsText.text, results.LossesText.text, results.DrawsText.text });
        results.OnContinueClick();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU, 2f);
        Assert.Null(DialogManager.Instance.GetDialog("WBBAResultsDialog"));
        // The run is cleared both in memory and in the saved player stats.
        Assert.Null(manager.ActiveTournament);
        Assert.False(new SaveLoadManager().GetSaveLoadFile().GetSaveLoadRecord("PlayerStats", false).GetSaveLoadField("HasActiveWBBATournament", false).Boolean);
        Dictionary<string, string> complete = Localytics.Events.Last(e => e.Name == "WBBAEventComplete").Attributes;
        // The completion event reports the points and all five matches.
        Assert.Equal(new[] { "100", "5" }, new[] { complete["PointsScored"], complete["MatchesPlayed"] });
        BattleMenuDialog menu = Dialog<BattleMenuDialog>("BattleMenuDialog");
        // With no active run, the WBBA button opens the entry menu rather than the overview.
        Click(menu.GetComponentInChildren<BattleMenuMain>(), "wbba");
        Assert.Equal(BattleMenuModel.MenuType.MENU_WBBA, BattleMenuModel.Instance.Menu);
        mGame.GoTo(BaseState.StateType.INTRO);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    /// <summary>
    /// Enters a challenge of three opponents from blade select with blade 0, its fee paid; gives the
    /// blade and its parts' XP before the run.
    /// </summary>
    PlayerSaveDataManager StartChallenge(out BladeDescription blade, out int[] xp)
    {
        // Each helper use starts from the title so the blade and the mode are in a known state.
        mGame.GoTo(BaseState.StateType.INTRO);
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        save.CurrentBlade = 0;
        // Tops up the coins so the 1,500 fee can be paid whatever earlier tests left.
        save.ModifyPoints(1500);
        // Saves the challenge in slot 3 and fills the model as the list does, then goes straight
        // to blade select.
        EnterChallenge(SaveChallenge(3, TournamentManager.RestrictionType.Spirit, true));
        mGame.GoTo(BaseState.StateType.SELECT_BLADE);
        mGame.Frames(0.5f);
        // Selecting pays the fee and may switch the current blade, so the description is read only
        // afterwards.
        Dialog<BladeSelectDialog>("BladeSelectDialog").OnSelectBlade();
        blade = save.GetBladeDescription(save.CurrentBlade);
        // XP before the run, so callers can check the prize and call RestoreXP.
        xp = PartXP(blade);
        return save;
    }

    /// <summary>
    /// A battle from the title after a tournament is an ordinary one, with an ordinary win's coins.
    /// </summary>
    void PlayAnOrdinaryBattle(PlayerSaveDataManager save)
    {
        // Play wins by a burst, so an ordinary result is kPointsPerWin plus kPointBonusForBurst.
        int coins = save.GetNumPoints();
        State<IntroState>().InstantBattle();
        List<BaseState.StateType> states = Play(SummaryIsOpen, 400f, true);
        // No tournament screen may appear, so no tournament state is left over from the earlier
        // run.
        Assert.DoesNotContain(BaseState.StateType.TOURNAMENTRESULTS, states);
        Assert.DoesNotContain(BaseState.StateType.TOURNAMENTPROGRESS, states);
        Assert.Equal(BaseState.StateType.RESULTS, mGame.State);
        Assert.Equal(PlayerSaveDataManager.kPointsPerWin + PlayerSaveDataManager.kPointBonusForBurst, save.GetNumPoints() - coins);
        // Leaves the results and waits for the title, as the tests expect to begin from there.
        State<BattleResultsState>().Continue();
        mGame.Until(() => mGame.State == BaseState.StateType.INTRO, 2f);
    }

    /// <summary>
    /// As the challenge list does for a tournament.
    /// </summary>
    static void EnterChallenge(Tournament tournament)
    {
        BattleMenuModel model = BattleMenuModel.Instance;
        // Blade select reads the restriction, level, type and spirit from the model, so all of
        // them are copied from the tournament.
        model.Mode = BattleMenuModel.BattleMode.CHALLENGE;
        model.SelectedChallenge = tournament;
        model.ChallengeRestrictionType = tournament.restriction;
        model.LevelRequirement = tournament.requiredLevel;
        model.AbilityTypeRequirement = tournament.requiredType;
        model.RequiredBlade = tournament.requiredSpirit;
    }

    /// <summary>
    /// The panels once the list is laid out (after the end of the first frame).
    /// </summary>
    BladeSelectPanel[] Panels(BladeSelectDialog dialog)
    {
        // Half a second of frames passes the end of the first frame, when the list is laid out.
        mGame.Frames(0.5f);
        // Passing true also returns inactive panels, so no blade in the list is skipped.
        return dialog.BladeContainer.GetComponentsInChildren<BladeSelectPanel>(true);
    }

    /// <summary>
    /// Generates a challenge of three opponents as the challenge list does and saves it in its slot.
    /// </summary>
    static Tournament SaveChallenge(int id, TournamentManager.RestrictionType restriction, bool available)
    {
        Tournament tournament;
        // Generation can give a different number of opponents, so it is repeated until there are
        // exactly three.
        do
        {
            tournament = TournamentManager.Instance.GenerateTournament(restriction, available, false);
        }
        while (tournament.opponents.Length != 3);
        // The id decides the row and the slot name; for example, id 2 is saved as Challenge2.
        tournament.id = id;
        // Saved under "Challenge" plus the id, the slot the challenge list reads.
        PlayerSaveDataManager.Instance.SaveTournament("Challenge" + id, tournament);
        return tournament;
    }

    /// <summary>
    /// Steps frames until done, noting each state entered. In each battle the loser (the opponent
    /// when `win`) is put out with no hit points left, a burst.
    /// </summary>
    List<BaseState.StateType> Play(Func<bool> done, float limit, bool win, bool burst = true)
    {
        // The starting state is recorded first, so the list shows the whole path when the final
        // assertion fails.
        List<BaseState.StateType> states = new List<BaseState.StateType> { mGame.State };
        // Time advances by GameScene.FrameTime per step, so the limit is simulated seconds, not
        // wall-clock time.
        for (float time = 0; time < limit && !done(); time += GameScene.FrameTime)
        {
            if (mGame.State == BaseState.StateType.BATTLE)
            {
                BeyBlade loser = win ? BladeManager.Instance.GetRemoteBlade() : BladeManager.Instance.GetLocalBlade();
                // Only an active blade is touched, so a blade already put out, or none between
                // battles, is left alone.
                if (loser != null && loser.GetState() == BeyBlade.BeyBladeState.ACTIVE)
                {
                    if (burst)
                    {
                        // No hit points left is a burst.
                        loser.Attributes.SetHitPoints(0);
                    }
                    else
                    {
                        // No spin left puts the blade out without a burst.
                        loser.Attributes.SetSpin(0);
                    }
                }
            }
            EngineHost.Step(GameScene.FrameTime);
            // Only changes are recorded, so a state entered again after another state appears
            // again; this is how repeated match screens are counted.
            if (mGame.State != states[states.Count - 1])
            {
                states.Add(mGame.State);
            }
        }
        // The recorded states form the failure message when the condition was never met within the
        // limit.
        Assert.True(done(), string.Join(" ", states));
        return states;
    }

    BattleMenuDialog OpenBattleMenu()
    {
        // Presses the title's battle button and waits for the battle menu state.
        Dialog<IntroDialog>("Intro").OnBattle();
        mGame.Until(() => mGame.State == BaseState.StateType.BATTLE_MENU, 2f);
        return Dialog<BattleMenuDialog>("BattleMenuDialog");
    }

    static int[] PartXP(BladeDescription blade)
    {
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        // Order is top, middle and bottom, the order RestoreXP relies on.
        return new[] { save.GetBladeTopExp(blade.Top.ObjectName), save.GetBladeMiddleExp(blade.Middle.ObjectName), save.GetBladeBottomExp(blade.Bottom.ObjectName) };
    }

    /// <summary>
    /// Takes back the XP a run paid, so the blades' levels stay as the other tests expect.
    /// </summary>
    static void RestoreXP(BladeDescription blade, int[] xp)
    {
        // The deltas are negative after a run: for example, a top at 100 XP before and 8,100 now
        // gets -8,000 added back.
        int[] now = PartXP(blade);
        // Each part is adjusted by its own difference, so a run that paid nothing changes nothing.
        PlayerSaveDataManager.PlayerBladeDatabase database = PlayerSaveDataManager.Instance.GetBladeDatabase();
        database.AddExperiencePoints(blade.Top.ObjectName, BladeManager.BladePartType.TOP, xp[0] - now[0]);
        database.AddExperiencePoints(blade.Middle.ObjectName, BladeManager.BladePartType.MIDDLE, xp[1] - now[1]);
        database.AddExperiencePoints(blade.Bottom.ObjectName, BladeManager.BladePartType.BOTTOM, xp[2] - now[2]);
    }
}

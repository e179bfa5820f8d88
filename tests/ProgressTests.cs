/*
 * Drives the running game through its dialogs and states to check how blades progress: a scanned
 * blade's timed track and its results, part and Beymaster level-ups on the match summary, the part
 * meter's pauses, the payouts and saved records of the track's simulated battles, and the promo
 * contest's one-time reward. Every test shares one started game and the PlayerSaveDataManager
 * singleton. Each test therefore sets the save fields it depends on first, then puts slots, arenas
 * and the current blade back for the tests that follow. Most tests snapshot EngineHost.ErrorCount
 * and assert it unchanged at the end, so any engine error logged meanwhile fails them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Devices;
using LocalyticsUnity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The avatar track of a scanned blade, the part level-ups on the match summary and the promo
/// contest, each from the title screen; then the rules they rest on: a part meter pausing at each
/// level, the track's results kept in the save, the contest reward paid once.
/// </summary>
[Collection("game")]
public class ProgressTests
{
    /// <summary>
    /// The shared fixture of the "game" collection. xUnit runs the tests of one collection one
    /// after another, so whatever a test leaves in the game is what the next test starts from.
    /// </summary>
    readonly StartedGame mGame;

    /// <summary>
    /// xUnit passes the same fixture instance to every test class in the collection, so all of them
    /// drive one running game.
    /// </summary>
    public ProgressTests(StartedGame game)
    {
        mGame = game;
    }

    [Fact]
    public void AScannedBladesTrackRunsItsBattlesAndTheResultsKeepThem()
    {
        // Baseline for the final assert, which fails the test if any engine error was logged while
        // it ran.
        int errors = EngineHost.ErrorCount;
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        // The starter balance blade, not scanned yet (other tests may have scanned it).
        int index = save.mBladeSlots.FindIndex(s => s.mConfigurationIds.Contains(2));
        // FindIndex returns -1 when no slot holds configuration 2, so the test relies on the
        // starter slots being in the save.
        PlayerSaveDataManager.BladeSlot slot = save.mBladeSlots[index];
        // Clearing both flags makes the slot look unscanned and without a track, whatever earlier
        // tests did to it.
        slot.mWasScanned = false;
        slot.mTrackActive = false;
        // Selecting the slot makes the room open on this blade, so the track and scan buttons act
        // on it.
        save.CurrentBlade = index;
        ChooseBladeDialog room = BladeRoomTests.EnterRoom(mGame, true);

        // Unscanned: the track is unavailable.
        Click(room, "avatarTrack");
        AvatarTrackDialog track = (AvatarTrackDialog)DialogManager.Instance.GetDialog("AvatarTrackDialog");
        // ActivePanels lists the active panels in a fixed order, so this requires the unavailable
        // panel alone to show.
        Assert.Equal(new[] { "unavailablePanel" }, ActivePanels(track));
        Input.PressKey(KeyCode.Escape);
        // A tenth of a second of frames lets the close finish before the dialog is checked as
        // gone.
        mGame.Frames(0.1f);
        Assert.Null(DialogManager.Instance.GetDialog("AvatarTrackDialog"));

        // Scanned from the room's scan button, the blade comes back with a new track.
        Click(room, "scan");
        // Each Until waits, up to the given limit, for the state change that the previous step
        // starts.
        mGame.Until(() => mGame.State == BaseState.StateType.SCAN, 2f);
        // Presents id 2, the same configuration the slot was found by, so the scan lands on that
        // slot.
        CodeScanner.Show(2);
        mGame.Until(() => mGame.State == BaseState.StateType.SCAN_UNLOCK, 200f);
        ((ScanUnlockState)GameStateManager.Instance.GetCurrentState()).Continue();
        // The wait covers the dialog as well as the state, so the lookup below does not come back
        // empty.
        mGame.Until(() => mGame.State == BaseState.StateType.CHOOSEBLADE && DialogManager.Instance.GetDialog("ChooseBladeDialog") != null, 3f);
        // Extra frames let the reopened room settle before its buttons are pressed.
        mGame.Frames(1.1f);
        // Looked up again, because the room was closed for the scan and a new one opened
        // afterwards.
        room = (ChooseBladeDialog)DialogManager.Instance.GetDialog("ChooseBladeDialog");
        // slot is the same object the save's list holds, so this reads the flag the scan set.
        Assert.True(slot.mWasScanned);
        Click(room, "avatarTrack");
        track = (AvatarTrackDialog)DialogManager.Instance.GetDialog("AvatarTrackDialog");
        Assert.Equal(new[] { "newTrackPanel" }, ActivePanels(track));
        // Opening the track on a scanned blade starts it: both the slot's flag and the save-wide
        // UsedAvatarTrack flag are set.
        Assert.True(slot.mTrackActive && save.UsedAvatarTrack);
        // The flag must already be in the PlayerStats record on disk, not only in memory.
        Assert.True(BladeRoomTests.Saved("PlayerStats").GetSaveLoadField("UsedAvatarTrack", false).Boolean);
        track.OnCheckClick();

        // Four hours later the button shows the track completed and opens its results.
        slot.mTrackEnd = DateTime.Now.AddSeconds(-5);
        // Putting mTrackEnd five seconds in the past ends the track; the frames let the room's
        // button notice the change.
        mGame.Frames(0.6f);
        // Baselines taken before the results run: coins, battles played on this slot, battle
        // records kept (the list may still be null before a first track), and analytics events
        // already logged.
        int points = save.GetNumPoints(), played = slot.mWins + slot.mLosses + slot.mDraws, kept = slot.mSpiritBattles?.Count ?? 0, events = Localytics.Events.Count;
        Click(room, "avatarTrack");
        AvatarTrackResultsDialog results = null;
        // The assignment inside the condition captures the dialog once it opens; until then `as`
        // yields null and the wait goes on.
        mGame.Until(() => (results = DialogManager.Instance.GetDialog("AvatarTrackResultsDialog") as AvatarTrackResultsDialog) != null, 2f);
        // Steps through the results, closing any part level-ups, until the continue button shows.
        PlayResults(results);
        // Showing the results ends the track on the slot.
        Assert.False(slot.mTrackActive);

        // The ten battles are in the slot's record and paid into the save; the details show them.
        Assert.Equal(played + 10, slot.mWins + slot.mLosses + slot.mDraws);
        // The kept record is capped at 25 battles: with 20 already kept, 20 + 10 = 30 is cut to
        // 25; with none kept, it holds 10.
        Assert.Equal(Math.Min(25, kept + 10), slot.mSpiritBattles.Count);
        // Totals of the battles just simulated, which the balance, texts and analytics event are
        // checked against.
        DataManager.BattleResults simulation = DataManager.Instance.LastSimulation;
        Assert.Equal(points + simulation.points, save.GetNumPoints());
        Transform details = results.transform.Find("resultsScreen/detailsPanel");
        Assert.Equal("+" + simulation.wins, details.Find("winsText").GetComponent<Text>().text);
        // Coins are formatted with group separators, e.g. 1500 points read "+1,500" in a culture
        // that groups with commas.
        Assert.Equal("+" + simulation.points.ToString("#,##0"), details.Find("beycoinsRewardText").GetComponent<Text>().text);
        Assert.True(details.Find("beymasterRewardPanel").gameObject.activeSelf);
        // Only events logged after the baseline count, and exactly one of them may be the
        // AvatarTrack event.
        Localytics.TaggedEvent tagged = Localytics.Events.Skip(events).Single(e => e.Name == "AvatarTrack");
        // Losses are tagged as ten minus wins, e.g. 7 wins tag Wins "7" and Losses "3", so every
        // battle that is not a win counts as a loss here.
        Assert.Equal(new[] { simulation.wins, 10 - simulation.wins }.Select(n => n.ToString()), new[] { tagged.Attributes["Wins"], tagged.Attributes["Losses"] });

        // The results' history lists the track's battles.
        details.GetComponentsInChildren<SnappyButton2>(true).Single().OnPointerClick(null);
        // The details' only button opens the battle history dialog.
        DialogController history = DialogManager.Instance.GetDialog("BattleHistory");
        string[] lines = history.transform.Find("historyText").GetComponent<Text>().text.Split('\n');
        // One history line per kept battle; splitting text with no trailing newline yields exactly
        // that many entries.
        Assert.Equal(slot.mSpiritBattles.Count, lines.Length);
        history.Back();
        // Frames let the history close before the results dialog is driven again.
        mGame.Frames(0.1f);

        // Continue goes back to the blade room, and Back from there to the title, the INTRO state
        // that other tests start from.
        results.Continue();
        mGame.Until(() => mGame.State == BaseState.StateType.CHOOSEBLADE && DialogManager.Instance.GetDialog("ChooseBladeDialog") != null, 3f);
        ((ChooseBladeDialog)DialogManager.Instance.GetDialog("ChooseBladeDialog")).Back();
        mGame.Until(() => mGame.State == BaseState.StateType.INTRO, 3f);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void PartsReachingALevelOnTheSummaryShowTheLevelUpThenTheBeymasterNotice()
    {
        int errors = EngineHost.ErrorCount;
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        // The instant battle is launched from the title's dialog, so the test gets there first.
        if (mGame.State != BaseState.StateType.INTRO)
        {
            mGame.GoTo(BaseState.StateType.INTRO);
        }
        // Each part one XP short of level 2, the player a point short of Beymaster level 2.
        BladeDescription blade = save.GetBladeDescription(save.CurrentBlade);
        // Experience is kept per part name and part type, so each part carries its type along.
        var parts = new[] { (id: blade.Top, type: BladeManager.BladePartType.TOP), (id: blade.Middle, type: BladeManager.BladePartType.MIDDLE), (id: blade.Bottom, type: BladeManager.BladePartType.BOTTOM) };
        foreach (var part in parts)
        {
            // Adds exactly what is missing to reach one below level 2's threshold: for a part at
            // 300 XP with a threshold of 1000, it adds 1000 - 1 - 300 = 699 and ends at 999.
            save.GetBladeDatabase().AddExperiencePoints(part.id.ObjectName, part.type, PlayerSaveDataManager.kExpLevels[1] - 1 - save.GetBladeDatabase().GetExperiencPoints(part.id.ObjectName, part.type));
        }
        // Index 1 is level 2's threshold here, as index 6 is level 7's in the next test; being one
        // point short lets the battle's points carry the player over.
        save.BeymasterPoints = BeymasterManager.kLevelPoints[1] - 1;

        ((IntroDialog)DialogManager.Instance.GetDialog("Intro")).OnInstantBattle();
        // The long limit covers playing out a whole instant battle before the summary opens.
        mGame.Until(() => MatchResultModel.Instance.results != null && MatchResultModel.Instance.results.IsOpen, 400f);
        MatchResultsScreen summary = MatchResultModel.Instance.results;
        MatchResultsDialog dialog = (MatchResultsDialog)DialogManager.Instance.GetDialog("MatchResultsDialog");
        // The level-up screen starts inactive, so the search includes inactive children.
        AvatarTrackLevelUpScreen levelUp = dialog.GetComponentsInChildren<AvatarTrackLevelUpScreen>(true).Single();
        GameObject continueButton = summary.transform.Find("continueButton").gameObject;
        List<string> leveled = new List<string>();
        // One level-up is expected per part, since every part was left one XP short.
        for (int i = 0; i < parts.Length; i++)
        {
            mGame.Until(() => levelUp.gameObject.activeSelf, 10f);
            // The meter waits at the new level while the screen is up.
            MatchResultsMeter meter = summary.GetComponentsInChildren<MatchResultsMeter>().Single(m => m.AtLevelUp);
            mGame.Frames(1f);
            // A second later the paused meter still reads level 2 with an empty fill, so it holds
            // there and does not fill on.
            Assert.Equal(new[] { "2", "0" }, new[] { meter.levelText.text, meter.fill.fillAmount.ToString() });
            Assert.Equal(Translator.Instance.Token("common_level") + " 2", levelUp.transform.Find("levelText").GetComponent<Text>().text);
            leveled.Add(levelUp.transform.Find("partNameText").GetComponent<Text>().text);
            // The summary's continue button stays hidden while a level-up is pending.
            Assert.False(continueButton.activeSelf);
            // Closing the screen lets the paused meter go on, which brings up the next part's
            // level-up.
            levelUp.OnContinueClick();
        }
        BladeManager blades = BladeManager.Instance;
        // Parts level up in top, middle, bottom order, and the screen shows their names in upper
        // case.
        Assert.Equal(new BladePart[] { blades.GetBladeTop(blade.Top), blades.GetBladeMiddle(blade.Middle), blades.GetBladeBottom(blade.Bottom) }.Select(p => p.PartName.ToUpper()), leveled);

        // Then the Beymaster meter takes over; its level-up shows the notice.
        BeymasterLevelUpDialog notice = null;
        mGame.Until(() => (notice = DialogManager.Instance.GetDialog("BeymasterLevelUpDialog") as BeymasterLevelUpDialog) != null, 10f);
        Assert.Equal(2, BeymasterManager.Instance.Level);
        // The notice's name text is the translated level-2 title in upper case.
        Assert.Equal(Translator.Instance.Token("beymaster_level_2").ToUpper(), notice.BladerNameText.text);
        notice.OnConfirm();
        // Confirming the notice ends the level-ups; the continue button then shows and neither
        // screen remains up.
        mGame.Until(() => continueButton.activeSelf, 10f);
        Assert.Null(DialogManager.Instance.GetDialog("BeymasterLevelUpDialog"));
        Assert.False(levelUp.gameObject.activeSelf);
        dialog.Continue();
        mGame.Until(() => mGame.State == BaseState.StateType.INTRO, 3f);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void BeymasterLevelSevenOnTheSummaryUnlocksItsArenaAndTheTitleKeepsItsMenu()
    {
        int errors = EngineHost.ErrorCount;
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        // Goes to the title unconditionally, since the instant battle starts from there.
        mGame.GoTo(BaseState.StateType.INTRO);
        int arenaAtStart = save.CurrentArena;
        // Fetches the save's unlocked-arena list by field name, so it can be restored exactly at
        // the end.
        List<int> unlockedArenas = GameScreens.Field<List<int>>(GameScreens.Field<object>(save, "mArenas"), "mUnlockedArenaIds");
        // A copy, because unlockedArenas is the live list that the level-7 unlock adds to.
        List<int> unlockedAtStart = unlockedArenas.ToList();
        // One point short of level 7, so the battle's points bring the player to it.
        save.BeymasterPoints = BeymasterManager.kLevelPoints[6] - 1;

        ((IntroDialog)DialogManager.Instance.GetDialog("Intro")).OnInstantBattle();
        mGame.Until(() => MatchResultModel.Instance.results != null && MatchResultModel.Instance.results.IsOpen, 400f);
        MatchResultsDialog dialog = (MatchResultsDialog)DialogManager.Instance.GetDialog("MatchResultsDialog");
        AvatarTrackLevelUpScreen levelUp = dialog.GetComponentsInChildren<AvatarTrackLevelUpScreen>(true).Single();
        BeymasterLevelUpDialog notice = null;
        // Part level-ups may or may not come first, depending on the XP earlier tests left on the
        // parts, so each one is closed until the Beymaster notice appears.
        while (notice == null)
        {
            mGame.Until(() => levelUp.gameObject.activeSelf || (notice = DialogManager.Instance.GetDialog("BeymasterLevelUpDialog") as BeymasterLevelUpDialog) != null, 10f);
            if (levelUp.gameObject.activeSelf)
            {
                levelUp.OnContinueClick();
            }
        }
        Assert.Equal(7, BeymasterManager.Instance.Level);
        notice.OnConfirm();

        // The reward names the arena it unlocks and makes current.
        RewardUnlockDialog reward = (RewardUnlockDialog)DialogManager.Instance.GetDialog("RewardUnlockDialog");
        // The level-7 reward shows its arena panel; the arena it names is the one now current, and
        // the save marks it unlocked.
        Assert.True(reward.ArenaPanel.gameObject.activeSelf);
        ArenaDesc arena = ArenaManager.Instance.GetArenaDescs(save.CurrentArena);
        Assert.Equal(arena.ArenaName, reward.ArenaPanel.HeadlineText.text);
        Assert.True(save.IsArenaUnlocked(arena.Id));
        reward.OnConfirm();
        // Continue shows only after the reward is confirmed.
        GameObject continueButton = MatchResultModel.Instance.results.transform.Find("continueButton").gameObject;
        mGame.Until(() => continueButton.activeSelf, 10f);
        dialog.Continue();
        mGame.Until(() => mGame.State == BaseState.StateType.INTRO && DialogManager.Instance.GetDialog("Intro") != null, 3f);
        Assert.Equal(errors, EngineHost.ErrorCount);

        // The other tests go on with the arenas they started with.
        unlockedArenas.Clear();
        // Refilling the same list object restores the unlocked ids in the save itself.
        unlockedArenas.AddRange(unlockedAtStart);
        save.CurrentArena = arenaAtStart;
        // Writes the restored arenas to disk, so later reads of the save agree.
        save.SavePlayerData();
    }

    [Fact]
    public void APartMeterPausesAtEachLevelItReachesAndOnlyThere()
    {
        int errors = EngineHost.ErrorCount;
        // Instantiates the summary prefab outside the game's flow, so one meter can be driven
        // directly.
        GameObject scene = UnityEngine.Object.Instantiate(Resources.Load("Scenes/MatchResults") as GameObject);
        MatchResultsMeter meter = scene.GetComponentsInChildren<MatchResultsMeter>(true).First();
        // Works on a copy of the first top part, because the meter sets the Level of the part it
        // shows.
        BladeLayer part = UnityEngine.Object.Instantiate(BladeManager.Instance.GetBladeTop(0).gameObject).GetComponent<BladeLayer>();
        int levelUps = 0, completes = 0;
        // Counters for the meter's events; the asserts below read them cumulatively across all
        // runs.
        meter.dispatch.AddEventListener("levelUp", () => levelUps++);
        meter.dispatch.AddEventListener("complete", () => completes++);
        int[] levels = PlayerSaveDataManager.kExpLevels;

        // From 20,000 to 100,000 XP: a stop at level 2's threshold, then at level 3's, then the end.
        meter.Init(part, 80000, 100000);
        // After each pause below, the loop rebuilds the tween and calls FillMeter(false) to go on
        // from there.
        meter.FillMeter(true);
        foreach (int level in new[] { 2, 3 })
        {
            // Three seconds is long enough to reach the next pause.
            mGame.Frames(3f);
            // At level 2 one levelUp has fired and at level 3 two, with no complete yet.
            Assert.Equal(new[] { level - 1, 0 }, new[] { levelUps, completes });
            Assert.True(meter.AtLevelUp);
            Assert.Equal(new[] { level.ToString(), "0" }, new[] { meter.levelText.text, meter.fill.fillAmount.ToString() });
            Assert.Equal(level, part.Level);
            meter.BuildMeterTween();
            meter.FillMeter(false);
        }
        mGame.Frames(3f);
        Assert.Equal(new[] { 2, 1 }, new[] { levelUps, completes });
        Assert.True(meter.complete && !meter.AtLevelUp);
        // The final fill is the fraction of the way into level 3: (100000 - levels[2]) /
        // (levels[3] - levels[2]), checked to three decimals.
        Assert.Equal((100000f - levels[2]) / (levels[3] - levels[2]), meter.fill.fillAmount, 3);

        // Within a level, and at the top level (5), the meter fills straight to the end.
        foreach (int exp in new[] { levels[1] + 1000, levels[5] + 2000 })
        {
            // Gaining 1000 to end at levels[1] + 1000 starts exactly on level 2's threshold and
            // stays inside level 2; ending at levels[5] + 2000 is past the top threshold; neither
            // run reaches a new level.
            meter.Init(part, 1000, exp);
            meter.FillMeter(true);
            mGame.Frames(3f);
            // levelUps stays at 2, while completes rises by one per run: 2 after the first, 3
            // after the second.
            Assert.Equal(new[] { 2, 2 + Array.IndexOf(new[] { levels[1] + 1000, levels[5] + 2000 }, exp) }, new[] { levelUps, completes });
            Assert.True(meter.complete);
        }

        UnityEngine.Object.Destroy(scene);
        UnityEngine.Object.Destroy(part.gameObject);
        // Unity destroys objects at the end of a frame, so frames pass before errors are counted.
        mGame.Frames(0.1f);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void TheTracksBattlesArePaidAsTheirRecordsSayAndKeptOnDisk()
    {
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        int index = save.CurrentBlade;
        PlayerSaveDataManager.BladeSlot slot = save.GetBladeSlot(index);
        // Baselines for coins, the top part's XP and the slot's wins, before anything is paid.
        int points = save.GetNumPoints(), xp = save.GetBladeTopExp(slot.mTop.ObjectName), wins = slot.mWins;
        // SimulateBattles is an iterator; draining it with MoveNext runs it to its end at once
        // instead of across frames.
        IEnumerator run = DataManager.Instance.SimulateBattles(index, 3, 10);
        while (run.MoveNext())
        {
        }
        DataManager.BattleResults results = DataManager.Instance.LastSimulation;

        // Each of the ten records pays its result's coins and XP, and nothing else is paid.
        PlayerSaveDataManager.BladeSlot saved = new PlayerSaveDataManager.BladeSlot();
        // Loads the slot from its saved record, so the checks cover what reached disk and not just
        // memory.
        saved.LoadSlot(BladeRoomTests.Saved("BladeSlot" + index), PlayerSaveDataManager.kCompatibilityVersion);
        int[] outcomes = saved.mSpiritBattles.Take(10).Select(b => b.Result).ToArray();
        // The first ten records on disk match those in memory, in the same order.
        Assert.Equal(slot.mSpiritBattles.Take(10).Select(b => b.Result), outcomes);
        // Coins and XP per battle result, indexed by each record's Result value.
        int[] coins = { 500, 25, 50, 600, 25 }, exp = { 2000, 500, 1000, 2000, 500 };
        // The coins paid are the sum of the per-result coins over the ten records, and nothing
        // more.
        Assert.Equal(outcomes.Sum(r => coins[r]), results.points);
        Assert.Equal(points + results.points, save.GetNumPoints());
        // The new balance is also what the PlayerStats record holds on disk.
        Assert.Equal(save.GetNumPoints(), BladeRoomTests.Saved("PlayerStats").GetSaveLoadField("Points", false).Integer);
        Assert.Equal(outcomes.Sum(r => exp[r]), results.experience);
        Assert.Equal(xp + results.experience, save.GetBladeTopExp(slot.mTop.ObjectName));
        Assert.Equal(outcomes.Count(r => r == BattleResult.Win || r == BattleResult.WinBurst), results.wins);
        // On disk, wins grew by exactly the simulated wins, and losses, draws and bursts equal the
        // in-memory counts.
        Assert.Equal(new[] { wins + results.wins, slot.mLosses, slot.mDraws, slot.mBursts }, new[] { saved.mWins, saved.mLosses, saved.mDraws, saved.mBursts });

        // The opponents are the enabled blades that are neither contest nor remote-control ones, at
        // the blade's level or one below.
        string[] offered = BladeManager.Instance.GetBladeConfigurations().Where(c => c.IsEnabled && !c.IsRC && !c.Layer.ContestPart).Select(c => c.Layer.name).ToArray();
        Assert.All(saved.mSpiritBattles.Take(10), b => Assert.Contains(b.OpponentTop.ObjectName, offered));
        // Every opponent is at level 2 or 3.
        Assert.All(saved.mSpiritBattles.Take(10), b => Assert.InRange(b.OpponentLevel, 2, 3));
    }

    [Fact]
    public void TheScannedContestBladeShowsItsProgressAndTimerThenPaysItsCoinsWhenTheTimeIsUp()
    {
        int errors = EngineHost.ErrorCount;
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        PromoContestManager contests = PromoContestManager.Instance;
        // Exactly one configuration is a contest part; its id is both the scan code and the
        // contest key.
        int code = BladeManager.Instance.GetBladeConfigurations().Single(c => c.Layer.ContestPart).Id;
        // The contest as a fresh save starts it (other tests may have ended it).
        save.SavePromoContest("PromoContest" + code, new PromoConstestData(code, DateTime.Now, DateTime.Now.AddDays(PromoContestManager.kContestDays), PromoContestManager.kContestReward));
        // Initialize follows every SavePromoContest here, so the manager works from the record
        // just written.
        contests.Initialize();
        ChooseBladeDialog room = BladeRoomTests.EnterRoom(mGame, true);
        Click(room, "scan");
        mGame.Until(() => mGame.State == BaseState.StateType.SCAN, 2f);
        CodeScanner.Show(code);
        mGame.Until(() => mGame.State == BaseState.StateType.SCAN_UNLOCK, 200f);
        ((ScanUnlockState)GameStateManager.Instance.GetCurrentState()).Continue();
        mGame.Until(() => mGame.State == BaseState.StateType.CHOOSEBLADE && DialogManager.Instance.GetDialog("ChooseBladeDialog") != null, 3f);
        mGame.Frames(1.1f);
        room = (ChooseBladeDialog)DialogManager.Instance.GetDialog("ChooseBladeDialog");
        int slot = save.CurrentBlade;
        // The scanned contest blade gets a slot holding only its own configuration.
        Assert.Equal(new[] { code }, save.mBladeSlots[slot].mConfigurationIds);

        // The room shows the contest's progress and its countdown, and the blade cannot be modified.
        PromoConstestData contest = contests.GetContest(code);
        Assert.Equal(new[] { "VALKYRIE ELITE", contest.Reward.ToString("#,##0") }, new[] { PromoText(room, "bladeNameText"), PromoText(room, "rewardText") });
        Assert.True(room.ElitePromo.transform.Find("inProgressLabel").gameObject.activeSelf && room.ElitePromoTimer.gameObject.activeSelf);
        Transform timer = room.ElitePromoTimer.transform.Find("timer");
        // Days and hours are zero-padded and rounded down, so a few seconds after the start the
        // countdown already reads below the full length.
        Assert.Equal(new[] { "06", "23" }, new[] { "daysText", "hoursText" }.Select(t => timer.Find(t).GetComponent<Text>().text));
        // The track button is hidden while the contest runs.
        Assert.False(room.transform.Find("bottomNavigation/spiritTrackButton").gameObject.activeSelf);
        room.layerInput.Dispatch.DispatchEvent("click");
        // Clicking the blade does not open the modify state, since a contest blade cannot be
        // modified.
        Assert.NotEqual("modifyBlade", BladeRoomModel.Instance.State);

        // A week later (the contest as saved, its end passed), the next look at the blade pays the
        // coins once and the header shows them.
        int points = save.GetNumPoints();
        // Rewrites the contest as started a week ago and ended a second ago.
        save.SavePromoContest("PromoContest" + code, new PromoConstestData(code, DateTime.Now.AddDays(-7), DateTime.Now.AddSeconds(-1), contest.Reward));
        contests.Initialize();
        // Swiping away and back shows the blade again; that look pays the reward.
        room.layerInput.Dispatch.DispatchEvent("swipeLeft");
        room.layerInput.Dispatch.DispatchEvent("swipeRight");
        mGame.Frames(0.5f);
        // The swipes return to the contest slot.
        Assert.Equal(slot, save.CurrentBlade);
        Assert.Equal(points + contest.Reward, save.GetNumPoints());
        // The header's coin text is refreshed to the new balance with group separators.
        Assert.Equal(save.GetNumPoints().ToString("#,##0"), room.GetComponentsInChildren<PlayerPanel>(true).Single().CoinsText.text);
        Assert.True(room.ElitePromo.transform.Find("completeLabel").gameObject.activeSelf);
        Assert.False(room.ElitePromoTimer.gameObject.activeSelf);
        Assert.True(room.transform.Find("bottomNavigation/spiritTrackButton").gameObject.activeSelf);

        // Back on the starter blades, which other tests expect.
        room.layerInput.Dispatch.DispatchEvent("swipeLeft");
        // Back to the title, then the contest slot is removed and the first slot selected, and the
        // save is written.
        room.Back();
        mGame.Until(() => mGame.State == BaseState.StateType.INTRO, 3f);
        save.mBladeSlots.RemoveAt(slot);
        save.CurrentBlade = 0;
        save.SavePlayerData();
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void TheContestRewardIsPaidOnceToAnOwnerWhenTheTimeIsUp()
    {
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        PromoContestManager contests = PromoContestManager.Instance;
        BladeConfiguration configuration = BladeManager.Instance.GetBladeConfigurations().Single(c => c.Layer.ContestPart);
        string record = "PromoContest" + configuration.Id;
        // paid counts OnRewardEarned calls, to prove the reward event fires once.
        int reward = contests.GetContest(configuration.Id).Reward, points = save.GetNumPoints(), paid = 0;
        Action<PromoConstestData> onPaid = c => paid++;
        contests.OnRewardEarned += onPaid;

        // Time up, but the player does not own the blade: nothing.
        Assert.DoesNotContain(save.mBladeSlots, s => s.mConfigurationIds.Contains(configuration.Id));
        // An ended contest pays nothing while no slot holds the blade.
        save.SavePromoContest(record, new PromoConstestData(configuration.Id, DateTime.Now.AddDays(-7), DateTime.Now.AddSeconds(-1), reward));
        contests.Initialize();
        Assert.False(contests.GetContest(configuration.Id).RewardEarned);

        // Owned while the time runs: nothing yet; a contest blade always gets a slot of its own.
        save.SavePromoContest(record, new PromoConstestData(configuration.Id, DateTime.Now, DateTime.Now.AddDays(1), reward));
        // A running contest, so adding the blade below pays nothing yet.
        contests.Initialize();
        int slots = save.mBladeSlots.Count;
        BladeDescription scanned = new BladeDescription(configuration.GetTopPartId(), configuration.GetMiddlePartId(), configuration.GetBottomPartId(), 1, 1, 1);
        scanned.Id = configuration.Id;
        // The added blade must take a new slot, not merge into an existing one.
        save.AddBlade(scanned, true);
        Assert.Equal(slots + 1, save.mBladeSlots.Count);
        Assert.Equal(points, save.GetNumPoints());

        // Time up: paid at the first look, never again, nor after a restart reads the save.
        save.SavePromoContest(record, new PromoConstestData(configuration.Id, DateTime.Now.AddDays(-7), DateTime.Now.AddSeconds(-1), reward));
        // The first Initialize after the end pays the reward.
        contests.Initialize();
        // Two more Initialize calls see RewardEarned still set and neither pays again.
        for (int look = 0; look < 2; look++)
        {
            Assert.True(contests.GetContest(configuration.Id).RewardEarned);
            contests.Initialize();
        }
        // The balance rose by the reward once and the handler ran once.
        Assert.Equal(new[] { points + reward, 1 }, new[] { save.GetNumPoints(), paid });
        // The flag is stored in the contest's record, so a restart that reads the save does not
        // pay again.
        Assert.True(BladeRoomTests.Saved(record).GetSaveLoadField("RewardEarned", false).Boolean);

        // Detaches the handler from the long-lived manager.
        contests.OnRewardEarned -= onPaid;
        // The slot at index slots is the one AddBlade appended.
        save.mBladeSlots.RemoveAt(slots);
        save.CurrentBlade = 0;
        save.SavePlayerData();
    }

    /// <summary>
    /// Steps the track's results until their continue button shows, closing each part level-up.
    /// </summary>
    void PlayResults(AvatarTrackResultsDialog results)
    {
        GameObject continueButton = results.transform.Find("continueButton").gameObject;
        AvatarTrackLevelUpScreen levelUp = results.GetComponentsInChildren<AvatarTrackLevelUpScreen>(true).Single();
        // At most 20 rounds, each waiting up to 30 seconds for the continue button or a level-up,
        // so the loop ends even if neither ever shows.
        for (int i = 0; i < 20 && !continueButton.activeSelf; i++)
        {
            mGame.Until(() => continueButton.activeSelf || levelUp.gameObject.activeSelf, 30f);
            if (levelUp.gameObject.activeSelf)
            {
                levelUp.OnContinueClick();
            }
        }
    }

    /// <summary>
    /// Reads the text of a named child of the room's contest panel.
    /// </summary>
    static string PromoText(ChooseBladeDialog room, string name)
    {
        return room.ElitePromo.transform.Find(name).GetComponent<Text>().text;
    }

    static string[] ActivePanels(AvatarTrackDialog track)
    {
        // Returns the active panels in this fixed order; each name must exist under the dialog.
        return new[] { "unavailablePanel", "newTrackPanel", "inProgressPanel" }.Where(n => track.transform.Find(n).gameObject.activeSelf).ToArray();
    }

    static void Click(ChooseBladeDialog room, string id)
    {
        // Single requires exactly one button, active or not, with the id.
        room.GetComponentsInChildren<SnappyButton2>(true).Single(b => b.id == id).OnPointerClick(null);
    }
}

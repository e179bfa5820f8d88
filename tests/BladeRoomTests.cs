/*
 * Drives the blade room through the running game shared by the "game" collection. Each test enters
 * the room from the title with EnterRoom, acts on its buttons, swipe dispatchers and swatches, and
 * advances time with Frames or Until. It then checks the in-memory save, the records written to
 * the save file (read back through Saved) and the game state. Every test returns to the title and
 * compares EngineHost.ErrorCount with its starting value, so any engine error logged along the way
 * fails it. State carries over between tests, so they read the current slot and tutorial flags
 * instead of assuming fresh ones.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The blade room from the title screen: browsing the blades, the first-run tutorial, modifying
/// parts and colours, and the room's exits; then the rules they rest on.
/// </summary>
[Collection("game")]
public class BladeRoomTests
{
    /// <summary>
    /// The room's tutorial pages in the order NextTutorialPage walks them. ActivePages uses this
    /// order, with the continue page added, to report which page objects are active.
    /// </summary>
    static readonly string[] kTutorialPages = { "welcomeTutorial", "bladeTypeTutorial", "statsTutorial", "modifyTutorial", "storeTutorial",
                                                "battleHistoryTutorial", "scanTutorial", "avatarTrackTutorial", "battleTutorial" };

    /// <summary>
    /// The started game shared by every test in the collection; its save, slots and flags persist
    /// from one test to the next.
    /// </summary>
    readonly StartedGame mGame;

    public BladeRoomTests(StartedGame game)
    {
        mGame = game;
    }

    [Fact]
    public void SwipingChoosesTheCurrentBladeWhichIsKeptAfterARestart()
    {
        // Sampled before anything runs, so the check at the end sees only errors logged during
        // this test.
        int errors = EngineHost.ErrorCount;
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        ChooseBladeDialog room = EnterRoom(mGame, true);
        // With pastTutorial true, EnterRoom marks both room tutorial flags done, so no page may be
        // showing.
        Assert.Empty(ActivePages(room));
        int first = save.CurrentBlade;
        // The bar fills are kept so the next slot can be shown to display different stats.
        float[] firstBars = AssertShowsSlot(room, first);

        room.layerInput.Dispatch.DispatchEvent("swipeLeft");
        mGame.Frames(0.1f);
        // The left swipe must move to the next slot, wrapping at the end: with 3 slots and current
        // 2, it goes to (2 + 1) % 3 = 0.
        int second = (first + 1) % save.mBladeSlots.Count;
        Assert.Equal(second, save.CurrentBlade);
        // This needs the two slots to differ in at least one of attack, defense or stamina.
        Assert.NotEqual(firstBars, AssertShowsSlot(room, second));

        room.Back();
        mGame.Frames(1f);
        Assert.Equal(BaseState.StateType.INTRO, mGame.State);
        // Leaving the room must already have written the choice to the PlayerStats record, read
        // from the file rather than from the manager.
        Assert.Equal(second, Saved("PlayerStats").GetSaveLoadField("CurrentBlade", false).Integer);
        // A separate run on the same save folder must exit cleanly, and the stored choice must
        // still hold afterwards.
        SecondStart(mGame);
        Assert.Equal(second, Saved("PlayerStats").GetSaveLoadField("CurrentBlade", false).Integer);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void FirstVisitTutorialLeadsToTheFirstBattleAndEndsWithTheContinuePage()
    {
        int errors = EngineHost.ErrorCount;
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        // As on a new player's save; the other screens' tutorial parts are kept.
        TutorialFlags[] others = Enum.GetValues<TutorialFlags>().Where(part => part != TutorialFlags.FirstBattle && part != TutorialFlags.ContinueAfterBattle && save.HasCompletedTutorialPart(part)).ToArray();
        save.ResetTutorial();
        Array.ForEach(others, save.CompletedTutorialPart);
        ChooseBladeDialog room = EnterRoom(mGame, false);
        // Each page must be the only one active, and battle and Back must be ignored while it
        // shows. After the last page, NextTutorialPage starts the battle.
        foreach (string page in kTutorialPages)
        {
            Assert.Equal(new[] { page }, ActivePages(room));
            AssertBattleAndBackLocked(room);
            room.NextTutorialPage();
        }

        // The last page starts the first battle, which comes back to the room however it ends,
        // here by the opponent spinning out.
        Assert.Contains(BaseState.StateType.LAUNCH, mGame.Until(() => mGame.State == BaseState.StateType.BATTLE, 30f));
        BladeManager.Instance.GetRemoteBlade().Attributes.SetSpin(0f);
        // The return must skip the results screen: RESULTS must not appear before the room dialog
        // exists again.
        Assert.DoesNotContain(BaseState.StateType.RESULTS, mGame.Until(() => mGame.State == BaseState.StateType.CHOOSEBLADE && DialogManager.Instance.GetDialog("ChooseBladeDialog") != null, 10f));
        Assert.True(save.HasCompletedTutorialPart(TutorialFlags.FirstBattle));
        // The room is opened again after the battle, so it is looked up anew rather than reusing
        // the earlier reference.
        room = (ChooseBladeDialog)DialogManager.Instance.GetDialog("ChooseBladeDialog");
        Assert.Equal(2, room.Parameter);
        Assert.Equal(new[] { "continueTutorial" }, ActivePages(room));
        AssertBattleAndBackLocked(room);

        room.NextTutorialPage();
        Assert.Empty(ActivePages(room));
        int saved = Saved("PlayerStats").GetSaveLoadField("NumTutorialState", false).Integer;
        // Masking with both flags ignores the other screens' bits. The check passes only if both
        // bits are set in the saved value.
        Assert.Equal((int)(TutorialFlags.FirstBattle | TutorialFlags.ContinueAfterBattle), saved & (int)(TutorialFlags.FirstBattle | TutorialFlags.ContinueAfterBattle));
        room.Back();
        mGame.Frames(1f);
        Assert.Equal(BaseState.StateType.INTRO, mGame.State);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void ModifyingSwapsOwnedPartsAndColoursAndSaveKeepsThem()
    {
        int errors = EngineHost.ErrorCount;
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        ChooseBladeDialog room = EnterRoom(mGame, true);
        // RoomBlade holds the parts the room shows, while slot holds the saved ones; the test
        // compares the two throughout.
        ChooseBlade blade = RoomBlade();
        PlayerSaveDataManager.BladeSlot slot = save.GetBladeSlot(save.CurrentBlade);
        // Modify is ignored within a second of entering, or of the last modify or cancel.
        mGame.Frames(1.1f);
        // Without the wait above, this click would fall inside the one-second guard and be
        // ignored.
        Click(room, "modify");
        Assert.Equal("modifyBlade", BladeRoomModel.Instance.State);
        // ShownBottomButtons sorts by name, so the expected order does not depend on the
        // hierarchy.
        Assert.Equal(new[] { "cancelButton", "saveButton" }, ShownBottomButtons(room));

        // Colours: a locked swatch ignores the click; once owned, it recolours the part.
        var pickers = new[] { (button: room.LayerSwatchButton, part: (Func<BladePart>)blade.GetCurrentTop), (button: room.DiskSwatchButton, part: (Func<BladePart>)blade.GetCurrentMiddle) };
        // Takes the first picker that has a locked swatch. First throws if neither has one, which
        // fails the test.
        var picker = pickers.First(p => Swatches(p.button).Any(s => !s.Unlocked));
        BladeRoomColorPickerSwatch locked = Swatches(picker.button).First(s => !s.Unlocked);
        Assert.True(locked.lockedIcon.activeSelf || locked.lockedIconPhysical.activeSelf);
        // colour becomes the target id: the current part with the locked swatch's variant.
        BladePartId colour = picker.part().GetBladePartId();
        colour.VariantId = locked.ID;
        locked.OnPointerClick(null);
        // The locked click must leave the part unchanged, so its id still differs from the target.
        Assert.NotEqual(colour, picker.part().GetBladePartId());
        // As a purchase in the store does.
        save.GetBladeDatabase().AddVariant(colour);
        // Cancelling and entering modify again rebuilds the swatches, so the added variant shows
        // as unlocked; the 1.1 s wait clears the modify guard that cancel restarts.
        Click(room, "cancel");
        mGame.Frames(1.1f);
        Click(room, "modify");
        mGame.Frames(0.1f);
        // Single requires exactly one unlocked swatch carrying that variant.
        Swatches(picker.button).Single(s => s.ID == colour.VariantId && s.Unlocked).OnPointerClick(null);
        Assert.Equal(colour, picker.part().GetBladePartId());

        // The driver panel offers only the drivers the player owns.
        string[] drivers = Enumerable.Range(0, 4).Select(i =>
        {
            room.driverInput.Dispatch.DispatchEvent("swipeRight");
            return blade.GetCurrentBottom().GetBladePartId().ObjectName;
        }).ToArray();
        Assert.Equal(OwnedDrivers(), drivers.Distinct().OrderBy(name => name));
        // Swipes until a driver other than the saved one shows, so the save below changes the
        // slot.
        while (blade.GetCurrentBottom().GetBladePartId().ObjectName == slot.mBottom.ObjectName)
        {
            room.driverInput.Dispatch.DispatchEvent("swipeRight");
        }
        // A snapshot of the three ids on show, compared with both the slot and its written record.
        BladePartId[] shown = { blade.GetCurrentTop().GetBladePartId(), blade.GetCurrentMiddle().GetBladePartId(), blade.GetCurrentBottom().GetBladePartId() };

        Click(room, "save");
        mGame.Frames(0.5f);
        Assert.Equal("chooseBlade", BladeRoomModel.Instance.State);
        Assert.Equal(new[] { "battleButton", "scanButton", "spiritTrackButton" }, ShownBottomButtons(room));
        Assert.Equal(shown, new[] { slot.mTop, slot.mMiddle, slot.mBottom });
        Assert.Contains(colour, shown);
        // The slot's record is named BladeSlot plus its index. Each part stores its object name
        // under Top, Middle or Bottom, and its variant under the same key with V appended.
        SaveLoadManager.SaveLoadRecord saved = Saved("BladeSlot" + slot.mIndex);
        // Both sides flatten to name, variant pairs in top, middle, bottom order: [top.ObjectName,
        // top.VariantId, middle.ObjectName, …] against [Top, TopV, Middle, MiddleV, …].
        Assert.Equal(shown.SelectMany(id => new object[] { id.ObjectName, id.VariantId }),
            new[] { "Top", "Middle", "Bottom" }.SelectMany(part => new object[] { saved.GetSaveLoadField(part, false).String, saved.GetSaveLoadField(part + "V", false).Integer }));
        room.Back();
        mGame.Frames(1f);
        Assert.Equal(BaseState.StateType.INTRO, mGame.State);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void ExitsLeadToTheirScreensAndBack()
    {
        int errors = EngineHost.ErrorCount;
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        ChooseBladeDialog room = EnterRoom(mGame, true);
        PlayerSaveDataManager.BladeSlot slot = save.GetBladeSlot(save.CurrentBlade);
        BladeConfiguration opponent = BladeManager.Instance.GetBladeConfiguration(4);
        // Adds a record against configuration 4's parts, so the history's newest line is known.
        // The level in the expected text comes from the 2 passed here.
        slot.AddBattleRecord(false, opponent.GetTopPartId(), opponent.GetMiddlePartId(), opponent.GetBottomPartId(), 2, BattleResult.WinBurst);

        // The history lists the blade's battles, newest first, and closes on Back.
        Click(room, "history");
        DialogController history = DialogManager.Instance.GetDialog("BattleHistory");
        string[] lines = history.transform.Find("historyText").GetComponent<Text>().text.Split('\n');
        // One line per battle record, since the text is split on newlines.
        Assert.Equal(slot.mBattles.Count, lines.Length);
        Assert.Equal("You Won KERBEUS Level 2", lines[0]);
        history.Back();
        mGame.Frames(0.1f);
        Assert.Null(DialogManager.Instance.GetDialog("BattleHistory"));

        Click(room, "avatarTrack");
        // The avatar track opens as a dialog over the room; the state stays CHOOSEBLADE.
        Assert.NotNull(DialogManager.Instance.GetDialog("AvatarTrackDialog"));
        Assert.Equal(BaseState.StateType.CHOOSEBLADE, mGame.State);

        Click(room, "scan");
        mGame.Frames(1f);
        Assert.Equal(BaseState.StateType.SCAN, mGame.State);
        // Moving to the scan state must also close the avatar track dialog left open over the
        // room.
        Assert.Null(DialogManager.Instance.GetDialog("AvatarTrackDialog"));

        // The game is on the scan screen, so EnterRoom first goes back to the title.
        room = EnterRoom(mGame, true);
        Click(room, "battle");
        mGame.Frames(1f);
        Assert.Equal(BaseState.StateType.BATTLE_MENU, mGame.State);

        // The coin button opens the store, and the device's back returns to the room.
        room = EnterRoom(mGame, true);
        // Single fails unless the room holds exactly one PlayerPanel, inactive ones included.
        room.GetComponentsInChildren<PlayerPanel>(true).Single().OnStoreButtonClick();
        mGame.Frames(1f);
        Assert.Equal(BaseState.StateType.STORE, mGame.State);
        DialogManager.Instance.GetDialog("StoreDialog").Back();
        mGame.Frames(1f);
        Assert.Equal(BaseState.StateType.CHOOSEBLADE, mGame.State);

        ((ChooseBladeDialog)DialogManager.Instance.GetDialog("ChooseBladeDialog")).Back();
        mGame.Frames(1f);
        Assert.Equal(BaseState.StateType.INTRO, mGame.State);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void CancelAndBackWhileModifyingLeaveTheSlotAsSaved()
    {
        int errors = EngineHost.ErrorCount;
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        ChooseBladeDialog room = EnterRoom(mGame, true);
        ChooseBlade blade = RoomBlade();
        PlayerSaveDataManager.BladeSlot slot = save.GetBladeSlot(save.CurrentBlade);
        // The saved parts before any edit; both the slot and the shown blade must return to them.
        BladePartId[] parts = { slot.mTop, slot.mMiddle, slot.mBottom };

        // The same edit-then-leave runs twice: once leaving by cancel, once by the room's Back.
        // While modifying, Back must discard the edit and stay in the room.
        foreach (Action leave in new Action[] { () => Click(room, "cancel"), room.Back })
        {
            // Entering the room, or the previous cancel, restarts the one-second modify guard.
            mGame.Frames(1.1f);
            Click(room, "modify");
            Assert.Equal("modifyBlade", BladeRoomModel.Instance.State);
            // A single right swipe changes the shown driver, giving an unsaved edit to discard.
            room.driverInput.Dispatch.DispatchEvent("swipeRight");
            Assert.NotEqual(parts[2], blade.GetCurrentBottom().GetBladePartId());

            leave();
            mGame.Frames(0.1f);
            Assert.Equal("chooseBlade", BladeRoomModel.Instance.State);
            Assert.Equal(BaseState.StateType.CHOOSEBLADE, mGame.State);
            // Neither the saved slot nor the shown blade may keep the swiped driver.
            Assert.Equal(parts, new[] { slot.mTop, slot.mMiddle, slot.mBottom });
            Assert.Equal(parts, new[] { blade.GetCurrentTop().GetBladePartId(), blade.GetCurrentMiddle().GetBladePartId(), blade.GetCurrentBottom().GetBladePartId() });
        }

        room.Back();
        mGame.Frames(1f);
        Assert.Equal(BaseState.StateType.INTRO, mGame.State);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    /// <summary>
    /// From the title, through its blade-room button. Past the tutorial, unless told otherwise.
    /// </summary>
    internal static ChooseBladeDialog EnterRoom(StartedGame game, bool pastTutorial)
    {
        // Marking both room tutorial parts done makes the room open with no tutorial page.
        if (pastTutorial)
        {
            PlayerSaveDataManager.Instance.CompletedTutorialPart(TutorialFlags.FirstBattle);
            PlayerSaveDataManager.Instance.CompletedTutorialPart(TutorialFlags.ContinueAfterBattle);
        }
        // GoTo runs only when the game is elsewhere.
        if (game.State != BaseState.StateType.INTRO)
        {
            game.GoTo(BaseState.StateType.INTRO);
        }
        // The last visit closed the room.
        Assert.Null(DialogManager.Instance.GetDialog("ChooseBladeDialog"));
        ((IntroDialog)DialogManager.Instance.GetDialog("Intro")).OnBladeRoom();
        // Waits for CHOOSEBLADE, then runs one more second of frames before looking the dialog up.
        game.Until(() => game.State == BaseState.StateType.CHOOSEBLADE, 2f);
        game.Frames(1f);
        return (ChooseBladeDialog)DialogManager.Instance.GetDialog("ChooseBladeDialog");
    }

    internal static SaveLoadManager.SaveLoadRecord Saved(string record)
    {
        // A new SaveLoadManager supplies the record from its save file, so the value is what was
        // written, not the PlayerSaveDataManager fields.
        return new SaveLoadManager().GetSaveLoadFile().GetSaveLoadRecord(record, false);
    }

    /// <summary>
    /// Starts the example a second time on the same save folder; it must run clean.
    /// </summary>
    internal static void SecondStart(StartedGame game)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet");
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
        start.ArgumentList.Add("1");
        // Runs Example.dll from the test output folder with PERSISTENT_DATA_PATH set to this
        // game's save folder, so it loads the same save.
        start.Environment["PERSISTENT_DATA_PATH"] = game.SaveFolder;
        start.RedirectStandardOutput = true;
        start.RedirectStandardError = true;
        using (Process second = Process.Start(start))
        {
            // Standard error is read asynchronously while standard output is read to its end, so
            // neither pipe can fill and stall the child before WaitForExit.
            string errors = second.StandardError.ReadToEndAsync().GetAwaiter().GetResult();
            second.StandardOutput.ReadToEnd();
            second.WaitForExit();
            Assert.Equal(0, second.ExitCode);
            // Any output on standard error fails the check, as does a non-zero exit code.
            Assert.Equal("", errors);
        }
    }

    static void Click(ChooseBladeDialog room, string id)
    {
        // Searches every SnappyButton2 in the room, inactive ones included, and matches by id. A
        // missing or repeated id fails through Single.
        room.GetComponentsInChildren<SnappyButton2>(true).Single(b => b.id == id).OnPointerClick(null);
    }

    static ChooseBlade RoomBlade()
    {
        // The cast throws unless the current state is ChooseBladesState, so this works only while
        // in the room.
        return ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade();
    }

    /// <summary>
    /// The room shows the slot's parts, its record and its stat bars; returns the bars' fill.
    /// </summary>
    static float[] AssertShowsSlot(ChooseBladeDialog room, int index)
    {
        PlayerSaveDataManager.BladeSlot slot = PlayerSaveDataManager.Instance.GetBladeSlot(index);
        ChooseBlade blade = RoomBlade();
        Assert.Equal(new[] { slot.mTop, slot.mMiddle, slot.mBottom },
            new[] { blade.GetCurrentTop().GetBladePartId(), blade.GetCurrentMiddle().GetBladePartId(), blade.GetCurrentBottom().GetBladePartId() });
        Transform history = room.transform.Find("historyPanel");
        // Wins are formatted with group separators: 1234 becomes "1,234" under a culture that uses
        // commas.
        Assert.Equal(slot.mWins.ToString("#,##0"), history.Find("winsText").GetComponent<Text>().text);

        BladeManager.BladeStats stats = new BladeManager.BladeStats();
        // Expected stats are computed from the parts shown, not from the slot.
        stats.SetStats(blade.GetCurrentTop(), blade.GetCurrentMiddle(), blade.GetCurrentBottom());
        Transform bars = room.transform.Find("stats");
        float[] fill = new[] { "attackBar", "defenseBar", "staminaBar" }.Select(bar => bars.Find(bar).GetComponent<Image>().fillAmount).ToArray();
        // Each bar's fill must be its stat divided by kMaxStat and clamped to 0–1. A stat equal to
        // half of kMaxStat gives 0.5; anything above kMaxStat gives 1.
        Assert.Equal(new[] { stats.Attack, stats.Defense, stats.Stamina }.Select(s => Mathf.Clamp01(s / BladeRoomStats.kMaxStat)), fill);
        return fill;
    }

    static string[] ActivePages(ChooseBladeDialog room)
    {
        // transform.Find must succeed for every page, so a missing page object throws. Pages are
        // returned in walk order, then continue.
        return kTutorialPages.Append("continueTutorial").Where(page => room.transform.Find(page).gameObject.activeSelf).ToArray();
    }

    void AssertBattleAndBackLocked(ChooseBladeDialog room)
    {
        // Presses battle and Back, then runs 0.6 s of frames. The state must still be CHOOSEBLADE
        // with the same dialog instance, so neither input took effect.
        Click(room, "battle");
        room.Back();
        mGame.Frames(0.6f);
        Assert.Equal(BaseState.StateType.CHOOSEBLADE, mGame.State);
        Assert.Same(room, DialogManager.Instance.GetDialog("ChooseBladeDialog"));
    }

    static string[] ShownBottomButtons(ChooseBladeDialog room)
    {
        // Passing false skips inactive objects, so only the buttons on show are listed, sorted by
        // name.
        return room.transform.Find("bottomNavigation").GetComponentsInChildren<SnappyButton2>(false).Select(b => b.name).OrderBy(n => n).ToArray();
    }

    static BladeRoomColorPickerSwatch[] Swatches(BladeRoomSwatchButton button)
    {
        // Includes inactive swatches so that locked ones are found too.
        return button.GetComponentsInChildren<BladeRoomColorPickerSwatch>(true);
    }

    static string[] OwnedDrivers()
    {
        // A driver counts as owned when any of its variants, as a BOTTOM part id, is unlocked. The
        // names are sorted to match the distinct swiped names.
        return Resources.LoadAll<BladeDriver>("BladeParts/Drivers").Where(driver => driver.GetVariants().Any(variant =>
            PlayerSaveDataManager.Instance.IsPartUnlocked(new BladePartId(driver.name, variant.Id, BladeManager.BladePartType.BOTTOM))))
            .Select(driver => driver.name).OrderBy(name => name).ToArray();
    }
}

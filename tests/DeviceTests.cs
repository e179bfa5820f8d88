/*
 * Exercises scanning, the remote-control toy, analytics events, local notifications, the back key
 * and the developer tools on the same shared game as the blade room tests. Each test reaches its
 * starting screen with BackToIntro or StartScan and drives input through CodeScanner, ToyLink and
 * Input. Before acting, a test records the length of Localytics.Events and then inspects only the
 * events raised after it. PlayUnlockBattle runs a scan's unlock battle to its end screen, and
 * LeaveRoom returns from the blade room through its state. Each test compares
 * EngineHost.ErrorCount at its start and end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Devices;
using LocalyticsUnity;
using UnityEngine;
using Xunit;

/// <summary>
/// The devices and services beside the game, driven through their stand-ins: scanning a toy's code
/// (and its unlock battle), the remote-control toy, analytics, local notifications, the back key and
/// the developer tools; then the rules they rest on.
/// </summary>
[Collection("game")]
public class DeviceTests
{
    /// <summary>
    /// The shared started game; earlier tests may have added slots, events and notifications to it.
    /// </summary>
    readonly StartedGame mGame;

    public DeviceTests(StartedGame game)
    {
        mGame = game;
    }

    [Fact]
    public void ScanningABladesCodeAddsItAndItsUnlockBattlePlaysBackToTheBladeRoom()
    {
        int errors = EngineHost.ErrorCount;
        PlayerSaveDataManager save = StartScan();
        // A player with the two starter blades only (other tests may have bought, won or scanned more).
        save.mBladeSlots.RemoveRange(2, save.mBladeSlots.Count - 2);
        save.CurrentBlade = 0;
        // Clearing the flag makes the final check on the RC button depend only on this scan.
        save.HasUnlockedRCButton = false;
        int slots = save.mBladeSlots.Count, events = Localytics.Events.Count, code = 3;
        Assert.False(save.IsConfigurationUnlocked(code));

        CodeScanner.Show(code);
        mGame.Frames(0.1f);
        // The scan must append exactly one slot at the end, holding only the scanned
        // configuration, marked as scanned and made current.
        Assert.Equal(slots + 1, save.mBladeSlots.Count);
        PlayerSaveDataManager.BladeSlot slot = save.mBladeSlots[slots];
        Assert.Equal(new[] { code }, slot.mConfigurationIds);
        Assert.True(slot.mWasScanned);
        Assert.Equal(slots, save.CurrentBlade);
        // Skip(events) limits the search to this scan's events; exactly one BladePurchase must
        // appear, with its attributes stored as strings.
        Localytics.TaggedEvent purchase = Localytics.Events.Skip(events).Single(e => e.Name == "BladePurchase");
        Assert.Equal(new[] { code.ToString(), "True" }, new[] { purchase.Attributes["ScanId"], purchase.Attributes["Scanned"] });

        List<BaseState.StateType> states = PlayUnlockBattle();
        // The unlock battle must start from SCAN and run through launch and battle, ending on the
        // unlock screen with no other state between.
        Assert.Equal(new[] { BaseState.StateType.SCAN, BaseState.StateType.LAUNCH, BaseState.StateType.BATTLE, BaseState.StateType.SCAN_UNLOCK }, states);
        // The unlock dialog's Parameter is 0 here, against 1 for the remote-control toy's code
        // later on.
        Assert.Equal(0, DialogManager.Instance.GetDialog("ScanUnlockDialog").Parameter);
        // The battle must have used the scanned slot's top part.
        Assert.Equal(BladeManager.Instance.GetTopPartName(slot.mTop.ObjectName), BladeManager.Instance.GetLocalBlade().Top.PartName);
        ((ScanUnlockDialog)DialogManager.Instance.GetDialog("ScanUnlockDialog")).ContinueButton.OnPointerClick(null);
        mGame.Until(() => mGame.State == BaseState.StateType.CHOOSEBLADE, 2f);
        Assert.Equal(slots, save.CurrentBlade);
        // Not a remote-control toy: the title offers no RC button.
        LeaveRoom();
        Assert.False(((IntroDialog)DialogManager.Instance.GetDialog("Intro")).RCButton.activeSelf);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void TheRemoteControlToyConnectsChoosesABladeAndPlaysUntilDisconnected()
    {
        int errors = EngineHost.ErrorCount;
        BackToIntro();
        // The remote-control code list must hold only configuration 5, the code the merge test
        // scans.
        Assert.Equal(new[] { 5 }, BladeManager.Instance.GetRCCodes());
        int events = Localytics.Events.Count;

        // The title's RC button, as the toy's scan unlock leaves it.
        PlayerSaveDataManager.Instance.HasUnlockedRCButton = true;
        ((IntroDialog)DialogManager.Instance.GetDialog("Intro")).OnRC();
        mGame.Until(() => mGame.State == BaseState.StateType.RC_SELECT, 2f);
        // Entering RC_SELECT must have raised RCConnect and no other event.
        Assert.Equal(new[] { "RCConnect" }, Localytics.Events.Skip(events).Select(e => e.Name));
        mGame.Frames(0.5f);
        BladeSelectDialog select = (BladeSelectDialog)DialogManager.Instance.GetDialog("BladeSelectDialog");
        Assert.Equal(1, select.Parameter);

        select.OnSelectBlade();
        mGame.Until(() => mGame.State == BaseState.StateType.RC, 2f);
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        string top = BladeManager.Instance.GetTopPartName(save.GetBladeSlot(save.CurrentBlade).mTop.ObjectName);
        // The toy's avatar attack is reported after the RCBattle event raised on entering play.
        ToyLink.PressAvatarAttack();
        Assert.Equal(new[] { "RCConnect", "RCBattle", "RCAvatarAttack" }, Localytics.Events.Skip(events).Select(e => e.Name));
        // Every event after RCConnect must carry the current slot's top part name as PlayerTop.
        Assert.All(Localytics.Events.Skip(events + 1), e => Assert.Equal(top, e.Attributes["PlayerTop"]));

        ((RCDialog)DialogManager.Instance.GetDialog("RCDialog")).DisconnectButton.OnPointerClick(null);
        mGame.Until(() => mGame.State == BaseState.StateType.INTRO, 2f);
        // Disconnecting must also drop the toy link and close the RC dialog.
        Assert.False(ToyLink.Connected);
        Assert.Null(DialogManager.Instance.GetDialog("RCDialog"));
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void AnalyticsStartsWithTheStartupEventAndEveryEventCarriesTheSavedCustomerId()
    {
        // The saved random id must exist and be the analytics customer id.
        string id = PlayerSaveDataManager.Instance.RandomId;
        Assert.False(string.IsNullOrEmpty(id));
        Assert.Equal(id, Localytics.CustomerId);
        // The event list holds every event since the game started, so its first entry is the
        // startup event.
        Assert.Equal("Startup", Localytics.Events[0].Name);
        Assert.All(Localytics.Events, e => Assert.Equal(id, e.CustomerId));
    }

    [Fact]
    public void TheStoresNewListSchedulesItsReminderWithTheDevice()
    {
        int errors = EngineHost.ErrorCount;
        BackToIntro();
        Assert.True(PlayerSaveDataManager.Instance.PushNotificationsEnabled);
        // Emptying the list makes the store build a new one on entry, which must schedule exactly
        // one reminder.
        PlayerSaveDataManager.Instance.GetStoreItemList().ClearList();
        int scheduled = LocalNotifications.All.Count;
        // The reminder's time must fall seven days after a moment between this and the check,
        // bounding it on both sides.
        DateTime before = DateTime.Now;

        mGame.GoTo(BaseState.StateType.STORE);
        LocalNotifications.Scheduled reminder = LocalNotifications.All.Skip(scheduled).Single();
        Assert.Equal(Translator.Instance.Token("notification_new_store_items"), reminder.Message);
        // Kept for when the week's list ends.
        Assert.InRange(reminder.Time, before.AddDays(7), DateTime.Now.AddDays(7));
        mGame.GoTo(BaseState.StateType.INTRO);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void TheBackKeyPressesTheScanScreensBackButton()
    {
        int errors = EngineHost.ErrorCount;
        StartScan();
        // Escape on the scan screen must return to the title, close the scan dialog and stop the
        // scanner.
        Input.PressKey(KeyCode.Escape);
        mGame.Until(() => mGame.State == BaseState.StateType.INTRO, 2f);
        Assert.Null(DialogManager.Instance.GetDialog("ScanDialog"));
        Assert.False(CodeScanner.Scanning);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void DeveloperToolsStartInTheirSceneAndWriteWhatTheyMake()
    {
        int errors = EngineHost.ErrorCount;
        BackToIntro();
        // The renders folder must not exist before R is pressed, so any files found later were
        // written by this run.
        string renders = Path.Combine(mGame.SaveFolder, "BladeRenders");
        GameObject noise = GameScene.BuildTool("NoiseTest");
        GameObject cube = GameScene.BuildTool("CubeMapRenderer");
        GameObject sheet = GameScene.BuildTool("BladeRenderSheet");
        mGame.Frames(0.5f);
        Assert.False(Directory.Exists(renders));
        Input.PressKey(KeyCode.R);
        mGame.Frames(2f);

        Texture2D texture = (Texture2D)noise.GetComponent<Renderer>().material.mainTexture;
        // More than one distinct pixel colour shows the noise texture was filled in.
        Assert.True(texture.GetPixels().Distinct().Count() > 1);
        // One image per cube face, six in all.
        Assert.Equal(6, Directory.GetFiles(Path.Combine(mGame.SaveFolder, "CubeMaps"), "DigitalArena_*.png").Length);
        // One sheet is expected per configuration: the id padded to three digits, then the layer,
        // disk and driver names, e.g. 7 gives "007_…png". The closeup folder must hold the same
        // count.
        string[] sheets = BladeManager.Instance.GetBladeConfigurations().Select(c => c.Id.ToString("D3") + "_" + c.Layer.name + "_" + c.Disk.name + "_" + c.Driver.name + ".png").ToArray();
        Assert.Equal(sheets.OrderBy(n => n), Directory.GetFiles(renders).Select(Path.GetFileName).OrderBy(n => n));
        Assert.Equal(sheets.Length, Directory.GetFiles(Path.Combine(renders, "Closeup")).Length);

        TestSpiritDialog dialog = (TestSpiritDialog)GameScene.BuildTool("TestSpiritDialog").GetComponent<TestSpiritDialog>();
        // With invert set, the test spirit must be named after spiritName and switched to the
        // other side.
        dialog.invert = true;
        dialog.TestTheSpiritButton();
        mGame.Frames(0.1f);
        Spirit spirit = dialog.GetComponentInChildren<Spirit>();
        Assert.StartsWith(dialog.spiritName, spirit.name);
        Assert.True(spirit.SwitchSide);

        // Hides the dialog and destroys the tools, then runs a frame so the destruction completes
        // before later tests.
        DialogManager.Instance.Hide("TestSpiritDialog");
        foreach (GameObject tool in new[] { noise, cube, sheet })
        {
            UnityEngine.Object.Destroy(tool);
        }
        mGame.Frames(0.1f);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void AScannedToysCodeMergesIntoTheSlotWithItsTopAndPlaysTheToysUnlock()
    {
        int errors = EngineHost.ErrorCount;
        PlayerSaveDataManager save = StartScan();
        int slots = save.mBladeSlots.Count;
        BladeConfiguration toy = BladeManager.Instance.GetBladeConfiguration(5);
        // owner is the first slot whose top matches the toy's top; the test needs one to exist.
        int owner = save.mBladeSlots.FindIndex(s => s.mTop.ObjectName == toy.GetTopPartId().ObjectName);
        Assert.True(owner >= 0);

        CodeScanner.Show(5);
        mGame.Frames(0.1f);
        // No slot is added: the code merges into the owner's configurations, which is marked
        // scanned and made current.
        Assert.Equal(slots, save.mBladeSlots.Count);
        Assert.Contains(5, save.mBladeSlots[owner].mConfigurationIds);
        Assert.True(save.mBladeSlots[owner].mWasScanned);
        Assert.Equal(owner, save.CurrentBlade);

        PlayUnlockBattle();
        Assert.Equal(1, DialogManager.Instance.GetDialog("ScanUnlockDialog").Parameter);
        // The RC unlock must already be written to the PlayerStats record in the file.
        Assert.True(BladeRoomTests.Saved("PlayerStats").GetSaveLoadField("HasUnlockedRCButton", false).Boolean);
        // The back key goes on as the continue button does; the title now offers the RC button.
        Input.PressKey(KeyCode.Escape);
        mGame.Until(() => mGame.State == BaseState.StateType.CHOOSEBLADE, 2f);
        LeaveRoom();
        Assert.True(((IntroDialog)DialogManager.Instance.GetDialog("Intro")).RCButton.activeSelf);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void TheToyOutOfRangeKeepsTheConnectScreenUntilItsLinkIsTriedAgain()
    {
        int errors = EngineHost.ErrorCount;
        BackToIntro();
        // Out of range, the RC path stops at RC_CONNECT. Coming back in range is not enough: a
        // second later it is still there, until the connect button is pressed.
        ToyLink.ToyInRange = false;
        PlayerSaveDataManager.Instance.HasUnlockedRCButton = true;
        ((IntroDialog)DialogManager.Instance.GetDialog("Intro")).OnRC();
        mGame.Until(() => mGame.State == BaseState.StateType.RC_CONNECT, 2f);
        ToyLink.ToyInRange = true;
        mGame.Frames(1f);
        Assert.Equal(BaseState.StateType.RC_CONNECT, mGame.State);
        ((RCConnectDialog)DialogManager.Instance.GetDialog("RCConnectDialog")).ConnectButton.OnPointerClick(null);
        mGame.Until(() => mGame.State == BaseState.StateType.RC_SELECT, 2f);
        mGame.Frames(0.5f);

        // Blade select's back ends the link and stays on the connect screen, whose back key leaves.
        ((BladeSelectDialog)DialogManager.Instance.GetDialog("BladeSelectDialog")).OnBackClick();
        mGame.Until(() => mGame.State == BaseState.StateType.RC_CONNECT, 2f);
        mGame.Frames(1f);
        Assert.Equal(BaseState.StateType.RC_CONNECT, mGame.State);
        Assert.False(ToyLink.Connected);
        // Escape on the connect screen must lead to the title.
        Input.PressKey(KeyCode.Escape);
        mGame.Until(() => mGame.State == BaseState.StateType.INTRO, 2f);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void AnUnknownCodeIsRefusedAndAnArenaAccessorysCodeUnlocksIt()
    {
        int errors = EngineHost.ErrorCount;
        PlayerSaveDataManager save = StartScan();
        int slots = save.mBladeSlots.Count, events = Localytics.Events.Count;

        // An unknown code must change nothing: no new state, slot or event, and the scanner keeps
        // scanning.
        CodeScanner.Show(999);
        mGame.Frames(0.5f);
        Assert.Equal(BaseState.StateType.SCAN, mGame.State);
        Assert.Equal(slots, save.mBladeSlots.Count);
        Assert.Equal(events, Localytics.Events.Count);
        Assert.True(CodeScanner.Scanning);

        // The arena locked at the start, whose accessory unlocks it.
        int arena = ArenaManager.Instance.GetArenaDescs().Single(a => !a.Unlocked).Id;
        CodeScanner.Show(arena);
        mGame.Frames(0.1f);
        // The first event after the baseline must be AccessoryScanned, carrying the arena id as a
        // string.
        Localytics.TaggedEvent scanned = Localytics.Events.Skip(events).First();
        Assert.Equal("AccessoryScanned", scanned.Name);
        Assert.Equal(arena.ToString(), scanned.Attributes["AccessoryId"]);
        Assert.True(save.IsAccessoryUnlocked(arena));
        Assert.True(save.IsArenaUnlocked(arena));
        Assert.Equal(slots, save.mBladeSlots.Count);
        // Back to the screen the scan was entered from.
        mGame.Until(() => mGame.State == BaseState.StateType.INTRO, 2f);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void ABattleIsReportedWithTheRoundsItPlayed()
    {
        int errors = EngineHost.ErrorCount;
        BackToIntro();
        int events = Localytics.Events.Count;
        ((IntroState)GameStateManager.Instance.GetCurrentState()).InstantBattle();
        // Runs an instant battle until the results screen of a finished match, with the limit
        // raised to cover every round.
        List<BaseState.StateType> states = mGame.Until(() => mGame.State == BaseState.StateType.RESULTS && MatchManager.Instance.MatchIsOver(), 400f);

        Localytics.TaggedEvent battle = Localytics.Events.Skip(events).Single(e => e.Name == "Battle");
        // Each round starts with LAUNCH, so counting launches gives the rounds: three launches
        // must match round 3 and be reported as "3".
        int rounds = states.Count(s => s == BaseState.StateType.LAUNCH);
        Assert.Equal(MatchManager.Instance.GetCurrentRound(), rounds);
        Assert.Equal(rounds.ToString(), battle.Attributes["Rounds"]);

        mGame.Frames(1f);
        ((BattleResultsState)GameStateManager.Instance.GetCurrentState()).Continue();
        mGame.Until(() => mGame.State == BaseState.StateType.INTRO, 2f);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    /// <summary>
    /// The scan screen from the title, with the current slot as the blade room's scan button
    /// passes the slot it shows.
    /// </summary>
    PlayerSaveDataManager StartScan()
    {
        BackToIntro();
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        // Left as the title's exits leave it, which closes its menu.
        ((IntroState)GameStateManager.Instance.GetCurrentState()).NextState(BaseState.StateType.SCAN, save.CurrentBlade);
        mGame.Until(() => mGame.State == BaseState.StateType.SCAN, 2f);
        // The code scanner must already be running on entry, as CodeScanner.Show needs it.
        Assert.True(CodeScanner.Scanning);
        return save;
    }

    List<BaseState.StateType> PlayUnlockBattle()
    {
        // Runs the whole unlock battle until the unlock screen, then half a second more. The scan
        // tutorial and battle dialogs must be gone by then.
        List<BaseState.StateType> states = mGame.Until(() => mGame.State == BaseState.StateType.SCAN_UNLOCK, 200f);
        mGame.Frames(0.5f);
        Assert.Null(DialogManager.Instance.GetDialog("ScanTutorialDialog"));
        Assert.Null(DialogManager.Instance.GetDialog("BattleDialog"));
        return states;
    }

    void LeaveRoom()
    {
        ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).NextState(BaseState.StateType.INTRO, -1, true);
        // Waits for both the title state and its Intro dialog, since callers read the dialog's RC
        // button right after.
        mGame.Until(() => mGame.State == BaseState.StateType.INTRO && DialogManager.Instance.GetDialog("Intro") != null, 2f);
    }

    void BackToIntro()
    {
        // GoTo runs only when the game is elsewhere.
        if (mGame.State != BaseState.StateType.INTRO)
        {
            mGame.GoTo(BaseState.StateType.INTRO);
        }
    }
}

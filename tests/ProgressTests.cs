using System;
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
    readonly StartedGame mGame;

    public ProgressTests(StartedGame game)
    {
        mGame = game;
    }

    [Fact]
    public void AScannedBladesTrackRunsItsBattlesAndTheResultsKeepThem()
    {
        int errors = EngineHost.ErrorCount;
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        // The starter balance blade, not scanned yet (other tests may have scanned it).
        int index = save.mBladeSlots.FindIndex(s => s.mConfigurationIds.Contains(2));
        PlayerSaveDataManager.BladeSlot slot = save.mBladeSlots[index];
        slot.mWasScanned = false;
        slot.mTrackActive = false;
        save.CurrentBlade = index;
        ChooseBladeDialog room = BladeRoomTests.EnterRoom(mGame, true);

        // Unscanned: the track is unavailable.
        Click(room, "avatarTrack");
        AvatarTrackDialog track = (AvatarTrackDialog)DialogManager.Instance.GetDialog("AvatarTrackDialog");
        Assert.Equal(new[] { "unavailablePanel" }, ActivePanels(track));
        track.OnCheckClick();

        // Scanned from the room's scan button, the blade comes back with a new track.
        Click(room, "scan");
        mGame.Until(() => mGame.State == BaseState.StateType.SCAN, 2f);
        CodeScanner.Show(2);
        mGame.Until(() => mGame.State == BaseState.StateType.SCAN_UNLOCK, 200f);
        ((ScanUnlockState)GameStateManager.Instance.GetCurrentState()).Continue();
        mGame.Until(() => mGame.State == BaseState.StateType.CHOOSEBLADE && DialogManager.Instance.GetDialog("ChooseBladeDialog") != null, 3f);
        mGame.Frames(1.1f);
        room = (ChooseBladeDialog)DialogManager.Instance.GetDialog("ChooseBladeDialog");
        Assert.True(slot.mWasScanned);
        Click(room, "avatarTrack");
        track = (AvatarTrackDialog)DialogManager.Instance.GetDialog("AvatarTrackDialog");
        Assert.Equal(new[] { "newTrackPanel" }, ActivePanels(track));
        Assert.True(slot.mTrackActive && save.UsedAvatarTrack);
        Assert.True(BladeRoomTests.Saved("PlayerStats").GetSaveLoadField("UsedAvatarTrack", false).Boolean);
        track.OnCheckClick();

        // Four hours later the button shows the track completed and opens its results.
        slot.mTrackEnd = DateTime.Now.AddSeconds(-5);
        mGame.Frames(0.6f);
        int points = save.GetNumPoints(), played = slot.mWins + slot.mLosses + slot.mDraws, kept = slot.mSpiritBattles?.Count ?? 0, events = Localytics.Events.Count;
        Click(room, "avatarTrack");
        AvatarTrackResultsDialog results = null;
        mGame.Until(() => (results = DialogManager.Instance.GetDialog("AvatarTrackResultsDialog") as AvatarTrackResultsDialog) != null, 2f);
        PlayResults(results);
        Assert.False(slot.mTrackActive);

        // The ten battles are in the slot's record and paid into the save; the details show them.
        Assert.Equal(played + 10, slot.mWins + slot.mLosses + slot.mDraws);
        Assert.Equal(Math.Min(25, kept + 10), slot.mSpiritBattles.Count);
        DataManager.BattleResults simulation = DataManager.Instance.LastSimulation;
        Assert.Equal(points + simulation.points, save.GetNumPoints());
        Transform details = results.transform.Find("resultsScreen/detailsPanel");
        Assert.Equal("+" + simulation.wins, details.Find("winsText").GetComponent<Text>().text);
        Assert.Equal("+" + simulation.points.ToString("#,##0"), details.Find("beycoinsRewardText").GetComponent<Text>().text);
        Assert.True(details.Find("beymasterRewardPanel").gameObject.activeSelf);
        Localytics.TaggedEvent tagged = Localytics.Events.Skip(events).Single(e => e.Name == "AvatarTrack");
        Assert.Equal(new[] { simulation.wins, 10 - simulation.wins }.Select(n => n.ToString()), new[] { tagged.Attributes["Wins"], tagged.Attributes["Losses"] });

        // The results' history lists the track's battles.
        details.GetComponentsInChildren<SnappyButton2>(true).Single().OnPointerClick(null);
        DialogController history = DialogManager.Instance.GetDialog("BattleHistory");
        string[] lines = history.transform.Find("historyText").GetComponent<Text>().text.Split('\n');
        Assert.Equal(slot.mSpiritBattles.Count, lines.Length);
        history.Back();
        mGame.Frames(0.1f);

        results.Continue();
        mGame.Until(() => mGame.State == BaseState.StateType.CHOOSEBLADE && DialogManager.Instance.GetDialog("ChooseBladeDialog") != null, 3f);
        ((ChooseBladeDialog)DialogManager.Instance.GetDialog("ChooseBladeDialog")).Back();
        mGame.Until(() => mGame.State == BaseState.StateType.INTRO, 3f);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    /// <summary>
    /// Steps the track's results until their continue button shows, closing each part level-up.
    /// </summary>
    void PlayResults(AvatarTrackResultsDialog results)
    {
        GameObject continueButton = results.transform.Find("continueButton").gameObject;
        AvatarTrackLevelUpScreen levelUp = results.GetComponentsInChildren<AvatarTrackLevelUpScreen>(true).Single();
        for (int i = 0; i < 20 && !continueButton.activeSelf; i++)
        {
            mGame.Until(() => continueButton.activeSelf || levelUp.gameObject.activeSelf, 30f);
            if (levelUp.gameObject.activeSelf)
            {
                levelUp.OnContinueClick();
            }
        }
    }

    static string[] ActivePanels(AvatarTrackDialog track)
    {
        return new[] { "unavailablePanel", "newTrackPanel", "inProgressPanel" }.Where(n => track.transform.Find(n).gameObject.activeSelf).ToArray();
    }

    static void Click(ChooseBladeDialog room, string id)
    {
        room.GetComponentsInChildren<SnappyButton2>(true).Single(b => b.id == id).OnPointerClick(null);
    }
}

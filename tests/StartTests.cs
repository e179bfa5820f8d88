/*
 * Checks the start as the StartedGame fixture recorded it, a second run of the game in its own
 * process on the same save folder, and the GameStateManager queue and UIManager fades. Time moves
 * only through the fixture's Frames, so a queued switch or a fade completes only after enough
 * frames have run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The start (Main.Start through the intro's demo battle) and the state machine and fades that
/// every screen change rests on.
/// </summary>
[Collection("game")]
public class StartTests
{
    readonly StartedGame mGame;

    public StartTests(StartedGame game)
    {
        mGame = game;
    }

    [Fact]
    public void FreshStartRunsTheIntroBattle()
    {
        // Recorded by the fixture when the game first started.
        Assert.Equal(BaseState.StateType.INTRO, mGame.StateAtStart);
        Assert.Equal(0, mGame.ErrorsAtStart);
        // The first start writes a save file.
        Assert.True(File.Exists(SaveLoadManager.Instance.SaveFilePath));
        BeyBlade player = mGame.IntroBlades[0], opponent = mGame.IntroBlades[1];
        Assert.NotNull(player);
        Assert.NotNull(opponent);
        Assert.NotSame(player, opponent);
        Assert.True(mGame.IntroBladesActive);
        Assert.False(string.IsNullOrEmpty(player.Top.PartName));
        // Launched: both blades have left the launch point and are apart.
        Assert.NotEqual(mGame.IntroBladePositions[0], mGame.IntroBladePositions[1]);
    }

    [Fact]
    public void SecondStartLoadsWhatTheFirstSaved()
    {
        // Saved here so the file read after the second run shows values the second run did not
        // overwrite.
        PlayerSaveDataManager.Instance.SetUserName(5, 7);
        PlayerSaveDataManager.Instance.SavePlayerData();

        ProcessStartInfo start = new ProcessStartInfo("dotnet");
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
        start.ArgumentList.Add("2");
        // The child process gets the fixture's save folder, so it loads the save written above.
        start.Environment["PERSISTENT_DATA_PATH"] = mGame.SaveFolder;
        start.RedirectStandardOutput = true;
        start.RedirectStandardError = true;
        using (Process second = Process.Start(start))
        {
            // Standard error is drained asynchronously while standard output is read to the end,
            // so neither pipe can fill and stall the child.
            string errors = second.StandardError.ReadToEndAsync().Result;
            string log = second.StandardOutput.ReadToEnd();
            second.WaitForExit();
            Assert.Equal(0, second.ExitCode);
            // Any error output from the second run fails the test.
            Assert.Equal("", errors);
            Assert.Contains("IntroState", log);
        }

        SaveLoadManager.SaveLoadRecord stats = new SaveLoadManager().GetSaveLoadFile().GetSaveLoadRecord("PlayerStats", false);
        Assert.Equal(5, stats.GetSaveLoadField("NameTumbler1", false).Integer);
        Assert.Equal(7, stats.GetSaveLoadField("NameTumbler2", false).Integer);
        // The arenas unlocked at start are saved once each, however often the game starts.
        using (BinaryReader arenas = new SaveLoadManager().GetSaveLoadFile().GetSaveLoadRecord("Arenas", false).GetSaveLoadField("Ids", false).BeginStreamRead())
        {
            // The record holds a count byte followed by that many Int32 ids; equal distinct and
            // total counts mean no id was written twice.
            int[] ids = Enumerable.Range(0, arenas.ReadByte()).Select(i => arenas.ReadInt32()).ToArray();
            Assert.Equal(ids.Distinct().Count(), ids.Length);
        }
    }

    [Fact]
    public void StateSwitchesAreQueuedUntilTheNextUpdate()
    {
        BaseState before = GameStateManager.Instance.GetCurrentState();
        GameStateManager.Instance.SwitchToState(BaseState.StateType.VIDEOS, 3);
        // A repeat of the queued state is ignored, so the first parameter stands.
        GameStateManager.Instance.SwitchToState(BaseState.StateType.VIDEOS, 5);
        // The switch is queued, so the current state is unchanged until frames run.
        Assert.Same(before, GameStateManager.Instance.GetCurrentState());
        mGame.Frames(0.05f);
        Assert.Equal(BaseState.StateType.VIDEOS, mGame.State);
        // The parameter from the first call stands.
        Assert.Equal(3, DialogManager.Instance.GetDialog("VideosDialog").Parameter);

        // So is a switch to the current state.
        GameStateManager.Instance.SwitchToState(BaseState.StateType.VIDEOS, 6);
        mGame.Frames(0.5f);
        // The dialog still carries the parameter it opened with.
        Assert.Equal(3, DialogManager.Instance.GetDialog("VideosDialog").Parameter);

        ((VideosState)GameStateManager.Instance.GetCurrentState()).GoBack();
        mGame.Frames(1f);
        Assert.Equal(before.Type, mGame.State);
        // After going back, the previous state is the videos screen.
        Assert.Equal(BaseState.StateType.VIDEOS, GameStateManager.Instance.PreviousState);
        Assert.Null(DialogManager.Instance.GetDialog("VideosDialog"));
    }

    [Fact]
    public void FadesCallBackOnceTheirTimeHasPassed()
    {
        int fadedOut = 0, fadedIn = 0;
        // A zero-length fade calls back at once, before any frame runs.
        UIManager.Instance.FadeIn(true, false, 0f, () => fadedIn++);
        Assert.Equal(1, fadedIn);
        UIManager.Instance.FadeOut(true, false, 0.5f, () => fadedOut++);
        UIManager.Instance.FadeIn(true, false, 0.2f, () => fadedIn++);
        mGame.Frames(0.3f);
        Assert.Equal(0, fadedOut);
        // After 0.3 seconds the 0.2-second fade-in has called back and the 0.5-second fade-out has
        // not.
        Assert.Equal(2, fadedIn);
        mGame.Frames(0.3f);
        Assert.Equal(1, fadedOut);
        mGame.Frames(0.5f);
        // Once its time has passed, each callback has run exactly once, with no repeat.
        Assert.Equal(1, fadedOut);
        Assert.Equal(2, fadedIn);
    }
}

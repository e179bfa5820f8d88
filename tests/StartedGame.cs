using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The one started program the game tests share: a fresh save folder, the example's scene, and
/// frames stepped until the intro runs.
/// </summary>
public class StartedGame
{
    public readonly string SaveFolder;
    public readonly BaseState.StateType StateAtStart;
    public readonly BeyBlade[] IntroBlades;
    public readonly bool IntroBladesActive;
    public readonly Vector3[] IntroBladePositions;
    public readonly int ErrorsAtStart;

    public StartedGame()
    {
        SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(SaveFolder);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", SaveFolder);
        GameScene.Build();
        Frames(2f);
        StateAtStart = State;
        IntroBlades = new[] { BladeManager.Instance.GetLocalBlade(), BladeManager.Instance.GetRemoteBlade() };
        IntroBladesActive = IntroBlades[0].gameObject.activeInHierarchy && IntroBlades[1].gameObject.activeInHierarchy;
        IntroBladePositions = new[] { IntroBlades[0].transform.position, IntroBlades[1].transform.position };
        ErrorsAtStart = EngineHost.ErrorCount;
    }

    public void Frames(float seconds)
    {
        EngineHost.Run(seconds, GameScene.FrameTime);
    }

    /// <summary>
    /// Steps frames until `done` holds (at most `limit` seconds of game time) and returns the states
    /// passed through, the current one first.
    /// </summary>
    public List<BaseState.StateType> Until(Func<bool> done, float limit)
    {
        List<BaseState.StateType> states = new List<BaseState.StateType> { State };
        for (float time = 0; time < limit && !done(); time += GameScene.FrameTime)
        {
            EngineHost.Step(GameScene.FrameTime);
            if (State != states[states.Count - 1])
            {
                states.Add(State);
            }
        }
        Assert.True(done(), string.Join(" ", states));
        return states;
    }

    public BaseState.StateType State
    {
        get { return GameStateManager.Instance.GetCurrentState().Type; }
    }

    /// <summary>
    /// Switches as the game's screens do and steps until the switch is applied.
    /// </summary>
    public void GoTo(BaseState.StateType state, int parameter = -1)
    {
        GameStateManager.Instance.SwitchToState(state, parameter);
        Frames(1f);
        Assert.Equal(state, State);
    }
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<StartedGame>
{
}

/// <summary>
/// What the tests read off the started game and press on it: the shown dialogs, the current state,
/// a field of a screen, a menu's button, whether the match summary is up, the player's current blade.
/// </summary>
public static class GameScreens
{
    public static T Dialog<T>(string name) where T : DialogController
    {
        return (T)DialogManager.Instance.GetDialog(name);
    }

    public static T State<T>() where T : BaseState
    {
        return (T)GameStateManager.Instance.GetCurrentState();
    }

    public static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(target);
    }

    /// <summary>
    /// A click on the button with that id among the menu's SnappyButton2s.
    /// </summary>
    public static void Click(Component menu, string id)
    {
        menu.GetComponentsInChildren<SnappyButton2>().Single(b => b.id == id).OnPointerClick(null);
    }

    public static bool SummaryIsOpen()
    {
        MatchResultsScreen summary = MatchResultModel.Instance.results;
        return summary != null && summary.IsOpen;
    }

    public static BladeDescription MyBlade()
    {
        return PlayerSaveDataManager.Instance.GetBladeDescription(PlayerSaveDataManager.Instance.CurrentBlade);
    }
}

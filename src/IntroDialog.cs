using UnityEngine;

/// <summary>
/// The title screen's menu, shown by IntroState over the demo battle. Each exit leaves through
/// IntroState's own fade (the player panel's coin button leads to the store too).
/// </summary>
public class IntroDialog : DialogController
{
    /// <summary>
    /// Shown once a remote-controlled toy's scan unlock has been reached.
    /// </summary>
    public GameObject RCButton;

    public override void Enter()
    {
        base.Enter();
        RCButton.SetActive(PlayerSaveDataManager.Instance.HasUnlockedRCButton);
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    public void OnBattle()
    {
        State.NextState(BaseState.StateType.BATTLE_MENU, -1);
    }

    public void OnInstantBattle()
    {
        State.InstantBattle();
    }

    public void OnBladeRoom()
    {
        State.NextState(BaseState.StateType.CHOOSEBLADE, -1);
    }

    public void OnStore()
    {
        State.NextState(BaseState.StateType.STORE, -1);
    }

    public void OnProfile()
    {
        State.NextState(BaseState.StateType.PLAYER_PROFILE, -1);
    }

    public void OnAchievements()
    {
        State.NextState(BaseState.StateType.ACHIEVEMENTS, -1);
    }

    public void OnVideos()
    {
        State.NextState(BaseState.StateType.VIDEOS, -1);
    }

    public void OnSinglePlayer()
    {
        State.NextState(BaseState.StateType.SINGLEPLAYERSETUP, -1);
    }

    public void OnRC()
    {
        State.NextState(BaseState.StateType.RC_CONNECT, -1);
    }

    private IntroState State
    {
        get { return (IntroState)GameStateManager.Instance.GetCurrentState(); }
    }
}

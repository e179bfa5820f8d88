using System;

/// <summary>
/// Tutorial parts the player has completed, one bit each, kept together in the save.
/// </summary>
[Flags]
public enum TutorialFlags
{
    FirstBattle = 1 << 0,
    ContinueAfterBattle = 1 << 1,
    LeagueIntro = 1 << 2,
    LeagueManage = 1 << 3
}

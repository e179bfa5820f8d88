using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The achievements screen: lists the four active achievements and the weekly one with their
/// progress, and leaves through AchievementsState.
/// </summary>
public class AchievementsDialog : DialogController
{
    public Text AchievementsText;
    /// <summary>
    /// Holds the screen's particle effects, which must draw over the list.
    /// </summary>
    public GameObject FXContainer;

    public override void Enter()
    {
        base.Enter();

        AchievementManager.Instance.SyncAchievements();
        AchievementsText.text = BuildList();
        ResortFXLayers();

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    /// <summary>
    /// Puts the effects back on top, after another dialog was drawn over this one.
    /// </summary>
    public void ResortFXLayers()
    {
        FXContainer.transform.SetAsLastSibling();
    }

    protected override void OnBack()
    {
        AchievementsState state = GameStateManager.Instance.GetCurrentState() as AchievementsState;
        if (state != null)
        {
            state.GoBack();
        }
    }

    private string BuildList()
    {
        StringBuilder builder = new StringBuilder();

        foreach (BaseAchievement achievement in AchievementManager.Instance.Achievements)
        {
            AppendLine(builder, achievement);
        }

        builder.Append("Weekly: ");
        AppendLine(builder, AchievementManager.Instance.WeeklyAchievement);

        return builder.ToString();
    }

    private static void AppendLine(StringBuilder builder, BaseAchievement achievement)
    {
        builder.Append(GetDescription(achievement.Type, achievement.Target));
        builder.Append("  ");
        builder.Append(achievement.Count);
        builder.Append("/");
        builder.Append(achievement.Target);
        builder.AppendLine();
    }

    private static string GetDescription(AchievementManager.AchievementType type, int target)
    {
        switch (type)
        {
        case AchievementManager.AchievementType.WinBattles:
            return "Win " + target + " battles";
        case AchievementManager.AchievementType.CompleteTournaments:
            return "Complete " + target + " tournaments";
        case AchievementManager.AchievementType.CollectBasicOrbs:
            return "Collect " + target + " orbs";
        case AchievementManager.AchievementType.CollectAvatarAttackOrbs:
            return "Collect " + target + " avatar attack orbs";
        case AchievementManager.AchievementType.UnlockDigitalArenas:
            return "Unlock " + target + " digital arenas";
        case AchievementManager.AchievementType.UnlockDigitalSkins:
            return "Unlock " + target + " digital skins";
        }
        return string.Empty;
    }
}

using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The achievements screen: lists the four active achievements and the weekly one with their
/// progress; a completed one shows its Beymaster points to collect (OnCollect), and a level reached
/// that way shows the level-up notice. Leaves through AchievementsState.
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
        BeymasterManager.Instance.OnBeymasterLevelUp += OnBeymasterLevelUp;

        Entered();
    }

    public override void Exit(bool terminate)
    {
        BeymasterManager.Instance.OnBeymasterLevelUp -= OnBeymasterLevelUp;
        base.Exit(terminate);
        Exited();
    }

    /// <summary>
    /// Collects the points of a completed achievement: index 0 to 3 for the active ones, 4 for the
    /// weekly one.
    /// </summary>
    public void OnCollect(int index)
    {
        AchievementManager manager = AchievementManager.Instance;
        BaseAchievement achievement = index < AchievementManager.kNumAchievements ? manager.Achievements[index] : manager.WeeklyAchievement;
        if (manager.Collect(achievement))
        {
            AchievementsText.text = BuildList();
        }
    }

    private void OnBeymasterLevelUp()
    {
        DialogManager.Instance.Show("BeymasterLevelUpDialog", null, -1);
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

        builder.Append(Translator.Instance.Token("achievements_weekly"));
        AppendLine(builder, AchievementManager.Instance.WeeklyAchievement);

        return builder.ToString();
    }

    private static void AppendLine(StringBuilder builder, BaseAchievement achievement)
    {
        builder.Append(string.Format(Translator.Instance.Token(GetDescriptionKey(achievement.Type)), achievement.Target));
        builder.Append("  ");
        if (achievement.Rewarded)
        {
            builder.Append(Translator.Instance.Token("achievements_collected"));
        }
        else if (achievement.IsComplete)
        {
            builder.Append(string.Format(Translator.Instance.Token("achievements_collect"), achievement.Reward));
        }
        else
        {
            builder.Append(achievement.Count);
            builder.Append("/");
            builder.Append(achievement.Target);
        }
        builder.AppendLine();
    }

    private static string GetDescriptionKey(AchievementManager.AchievementType type)
    {
        switch (type)
        {
        case AchievementManager.AchievementType.WinBattles:
            return "achievement_win_battles";
        case AchievementManager.AchievementType.CompleteTournaments:
            return "achievement_complete_tournaments";
        case AchievementManager.AchievementType.CollectBasicOrbs:
            return "achievement_collect_orbs";
        case AchievementManager.AchievementType.CollectAvatarAttackOrbs:
            return "achievement_collect_avatar_attack_orbs";
        case AchievementManager.AchievementType.UnlockDigitalArenas:
            return "achievement_unlock_digital_arenas";
        case AchievementManager.AchievementType.UnlockDigitalSkins:
            return "achievement_unlock_digital_skins";
        }
        return string.Empty;
    }
}

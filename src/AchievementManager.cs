using System;
using System.Collections.Generic;

/// <summary>
/// Counts the player's deeds (battle wins, tournaments, orbs, digital unlocks) toward four active
/// achievements and one weekly achievement. A completed one pays its Beymaster points when the
/// player collects them on the achievements screen; collected ones are replaced by the next kinds
/// not yet given at the current tier; when every kind has been given, the tier rises and the
/// targets grow.
/// </summary>
public class AchievementManager
{
    public enum AchievementType
    {
        WinBattles = 0,
        CompleteTournaments = 1,
        CollectBasicOrbs = 2,
        CollectAvatarAttackOrbs = 3,
        UnlockDigitalArenas = 4,
        UnlockDigitalSkins = 5
    }

    public const int kNumAchievements = 4;

    /// <summary>
    /// How many deeds each kind needs at tier 0, by AchievementType; later tiers multiply it.
    /// </summary>
    public static readonly int[] kBaseTargets = { 3, 1, 10, 3, 1, 1 };
    public const int kBaseReward = 100;

    private const string kAchievementRecord = "Achievement";
    private const string kWeeklyAchievementRecord = "WeeklyAchievement";
    // The spelling of this record name is the one PlayerSaveDataManager copies into backups.
    private const string kAvailableRecord = "AvailableAchievmentTypes";
    private const string kAvailableWeeklyRecord = "AvailableWeeklyAchievementTypes";

    private static AchievementManager s_Instance;

    private BaseAchievement[] mAchievements = new BaseAchievement[kNumAchievements];
    private BaseAchievement mWeeklyAchievement;
    private List<AchievementType> mAvailableTypes;
    private List<AchievementType> mAvailableWeeklyTypes;

    public AchievementManager()
    {
    }

    public static AchievementManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new AchievementManager();
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// The active achievements; an entry is null only before Initialize.
    /// </summary>
    public BaseAchievement[] Achievements
    {
        get { return mAchievements; }
    }

    public BaseAchievement WeeklyAchievement
    {
        get { return mWeeklyAchievement; }
    }

    /// <summary>
    /// Loads the achievements from the save and fills any empty one, then saves.
    /// </summary>
    public void Initialize()
    {
        PlayerSaveDataManager saveData = PlayerSaveDataManager.Instance;

        mAvailableTypes = saveData.LoadAvailableAchievements(kAvailableRecord) ?? GetAllTypes();
        mAvailableWeeklyTypes = saveData.LoadAvailableAchievements(kAvailableWeeklyRecord) ?? GetAllTypes();

        for (int i = 0; i < kNumAchievements; ++i)
        {
            mAchievements[i] = saveData.LoadAchievement(kAchievementRecord + i);
        }
        mWeeklyAchievement = saveData.LoadAchievement(kWeeklyAchievementRecord);

        ReplaceFinishedAchievements();
        if (!IsWeeklyCurrent())
        {
            NewWeeklyAchievement();
        }
        Save();
    }

    /// <summary>
    /// Rebuilds an achievement from its saved record.
    /// </summary>
    public BaseAchievement LoadAchievement(SaveLoadManager.SaveLoadRecord record)
    {
        return new BaseAchievement(record);
    }

    /// <summary>
    /// Only a won match counts.
    /// </summary>
    public void CompleteMatch(BeyBlade localBlade, BeyBlade remoteBlade, bool won)
    {
        if (won)
        {
            AddProgress(AchievementType.WinBattles);
        }
    }

    public void CompleteTournament(BeyBlade localBlade)
    {
        AddProgress(AchievementType.CompleteTournaments);
    }

    public void CollectBasicOrb()
    {
        AddProgress(AchievementType.CollectBasicOrbs);
    }

    public void CollectAvatarAttackOrb()
    {
        AddProgress(AchievementType.CollectAvatarAttackOrbs);
    }

    public void UnlockDigitalArena(ArenaDesc arena)
    {
        AddProgress(AchievementType.UnlockDigitalArenas);
    }

    public void UnlockDigitalSkin(BladePart part)
    {
        AddProgress(AchievementType.UnlockDigitalSkins);
    }

    /// <summary>
    /// Starts a new weekly achievement once the current one has expired.
    /// </summary>
    public void RefreshWeeklyAchievement()
    {
        if (!IsWeeklyCurrent())
        {
            NewWeeklyAchievement();
            Save();
        }
    }

    /// <summary>
    /// Replaces the achievements that are complete and collected with new ones, and saves.
    /// </summary>
    public void SyncAchievements()
    {
        ReplaceFinishedAchievements();
        Save();
    }

    /// <summary>
    /// Pays a completed achievement's Beymaster points, once. False when it is not complete or was
    /// already collected.
    /// </summary>
    public bool Collect(BaseAchievement achievement)
    {
        if (!achievement.IsComplete || achievement.Rewarded)
        {
            return false;
        }

        achievement.Rewarded = true;
        Save();

        TimeSpan time = DateTime.Now - achievement.Started;
        AnalyticsManager.Instance.RecordAchievementComplete(achievement.Type.ToString(), achievement.Reward, achievement.Target,
                                                            PlayerSaveDataManager.Instance.CurrentAchievementTier,
                                                            (int)time.TotalMinutes, time.ToString(@"d\.hh\:mm"));
        BeymasterManager.Instance.AddPoints(achievement.Reward);
        return true;
    }

    /// <summary>
    /// Counts one deed toward every active achievement of its kind and saves.
    /// </summary>
    private void AddProgress(AchievementType type)
    {
        for (int i = 0; i < kNumAchievements; ++i)
        {
            AddProgress(mAchievements[i], type);
        }

        if (IsWeeklyCurrent())
        {
            AddProgress(mWeeklyAchievement, type);
        }

        Save();
    }

    private void AddProgress(BaseAchievement achievement, AchievementType type)
    {
        if (achievement != null && achievement.Type == type)
        {
            achievement.AddProgress(1);
        }
    }

    private void ReplaceFinishedAchievements()
    {
        for (int i = 0; i < kNumAchievements; ++i)
        {
            if (mAchievements[i] == null || (mAchievements[i].IsComplete && mAchievements[i].Rewarded))
            {
                AchievementType type = TakeNextType(mAvailableTypes, true);
                int tier = PlayerSaveDataManager.Instance.CurrentAchievementTier;

                mAchievements[i] = new BaseAchievement(type, kBaseTargets[(int)type] * (tier + 1),
                                                       kBaseReward * (tier + 1), DateTime.MaxValue);
            }
        }
    }

    private bool IsWeeklyCurrent()
    {
        return mWeeklyAchievement != null && DateTime.Now < mWeeklyAchievement.Expires;
    }

    /// <summary>
    /// The weekly achievement asks twice the deeds, pays twice the points, and lasts until the
    /// start of next Monday.
    /// </summary>
    private void NewWeeklyAchievement()
    {
        int tier = PlayerSaveDataManager.Instance.CurrentAchievementTier;
        AchievementType type = TakeNextType(mAvailableWeeklyTypes, false);

        DateTime today = DateTime.Today;
        int daysToMonday = ((int)DayOfWeek.Monday - (int)today.DayOfWeek + 7) % 7;
        DateTime expires = today.AddDays(daysToMonday == 0 ? 7 : daysToMonday);

        mWeeklyAchievement = new BaseAchievement(type, kBaseTargets[(int)type] * (tier + 1) * 2,
                                                 kBaseReward * (tier + 1) * 2, expires);
    }

    /// <summary>
    /// Takes the first kind from the list. An empty list is refilled with every kind; for the
    /// main achievements that also raises the tier.
    /// </summary>
    private AchievementType TakeNextType(List<AchievementType> types, bool raiseTier)
    {
        if (types.Count == 0)
        {
            types.AddRange(GetAllTypes());
            if (raiseTier)
            {
                PlayerSaveDataManager.Instance.CurrentAchievementTier++;
            }
        }

        AchievementType type = types[0];
        types.RemoveAt(0);
        return type;
    }

    private List<AchievementType> GetAllTypes()
    {
        List<AchievementType> types = new List<AchievementType>();
        foreach (AchievementType type in Enum.GetValues(typeof(AchievementType)))
        {
            types.Add(type);
        }
        return types;
    }

    /// <summary>
    /// Writes every achievement and both kind lists into the save, then saves the player's data
    /// (which holds the tier) to disk.
    /// </summary>
    private void Save()
    {
        PlayerSaveDataManager saveData = PlayerSaveDataManager.Instance;

        for (int i = 0; i < kNumAchievements; ++i)
        {
            saveData.SaveAchievement(kAchievementRecord + i, mAchievements[i]);
        }
        saveData.SaveAchievement(kWeeklyAchievementRecord, mWeeklyAchievement);
        saveData.SaveAvailableAchievements(kAvailableRecord, mAvailableTypes);
        saveData.SaveAvailableAchievements(kAvailableWeeklyRecord, mAvailableWeeklyTypes);

        saveData.SavePlayerData();
    }
}

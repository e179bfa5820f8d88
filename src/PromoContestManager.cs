using System;
using System.Collections.Generic;

/// <summary>
/// Runs the promo contests: one for each enabled configuration whose layer is a contest part. A
/// contest starts the first time the game sees it and lasts kContestDays; a player who owns the
/// contest blade when the time is up earns the reward once.
/// </summary>
public class PromoContestManager
{
    public const int kContestDays = 7;
    public const int kContestReward = 5000;

    private static PromoContestManager s_Instance;

    private Dictionary<int, PromoConstestData> mContests = new Dictionary<int, PromoConstestData>();

    /// <summary>
    /// Raised when a contest's reward is paid.
    /// </summary>
    public event Action<PromoConstestData> OnRewardEarned;

    public PromoContestManager()
    {
    }

    public static PromoContestManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new PromoContestManager();
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// Loads each contest from the save, or starts it now and saves it.
    /// </summary>
    public void Initialize()
    {
        mContests.Clear();

        SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
        BladeConfiguration[] configurations = BladeManager.Instance.GetBladeConfigurations();

        for (int i = 0; i < configurations.Length; ++i)
        {
            if (!configurations[i].Layer.ContestPart)
            {
                continue;
            }

            int id = configurations[i].Id;
            SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord(GetRecordName(id), false);

            if (record != null)
            {
                mContests[id] = new PromoConstestData(record);
            }
            else
            {
                PromoConstestData contest = new PromoConstestData(id, DateTime.Now, DateTime.Now.AddDays(kContestDays), kContestReward);
                mContests[id] = contest;
                PlayerSaveDataManager.Instance.SavePromoContest(GetRecordName(id), contest);
            }
        }
    }

    public bool IsContestConfig(int configurationId)
    {
        return mContests.ContainsKey(configurationId);
    }

    /// <summary>
    /// The contest of this configuration, or null when it is not a contest blade. A contest whose
    /// time is up pays its reward here, once, if the player owns the blade.
    /// </summary>
    public PromoConstestData GetContest(int configurationId)
    {
        PromoConstestData contest;
        if (!mContests.TryGetValue(configurationId, out contest))
        {
            return null;
        }

        if (contest.ChallengeTimesUp && !contest.RewardEarned && IsContestBladeOwned(configurationId))
        {
            contest.RewardEarned = true;
            PlayerSaveDataManager.Instance.ModifyPoints(contest.Reward);
            PlayerSaveDataManager.Instance.SavePromoContest(GetRecordName(configurationId), contest);

            if (OnRewardEarned != null)
            {
                OnRewardEarned(contest);
            }
        }

        return contest;
    }

    private bool IsContestBladeOwned(int configurationId)
    {
        List<PlayerSaveDataManager.BladeSlot> slots = PlayerSaveDataManager.Instance.mBladeSlots;
        for (int i = 0; i < slots.Count; ++i)
        {
            if (slots[i].mConfigurationIds.Contains(configurationId))
            {
                return true;
            }
        }
        return false;
    }

    private static string GetRecordName(int configurationId)
    {
        return "PromoContest" + configurationId;
    }
}

using System;

/// <summary>
/// One promo contest: a contest blade (by configuration id) that the player holds for a set time,
/// with a coin reward paid once the time is up. Saved in its own record.
/// </summary>
public class PromoConstestData
{
    private int mConfigurationId;
    private DateTime mStartTime;
    private DateTime mEndTime;
    private int mReward;
    private bool mRewardEarned;

    public PromoConstestData(int configurationId, DateTime startTime, DateTime endTime, int reward)
    {
        mConfigurationId = configurationId;
        mStartTime = startTime;
        mEndTime = endTime;
        mReward = reward;
    }

    public PromoConstestData(SaveLoadManager.SaveLoadRecord record)
    {
        mConfigurationId = record.GetSaveLoadField("ConfigurationId", true).Integer;
        mStartTime = record.GetSaveLoadField("StartTime", true).Date;
        mEndTime = record.GetSaveLoadField("EndTime", true).Date;
        mReward = record.GetSaveLoadField("Reward", true).Integer;
        mRewardEarned = record.GetSaveLoadField("RewardEarned", true).Boolean;
    }

    public DateTime EndTime
    {
        get { return mEndTime; }
    }

    public int Reward
    {
        get { return mReward; }
    }

    public bool RewardEarned
    {
        get { return mRewardEarned; }
        set { mRewardEarned = value; }
    }

    /// <summary>
    /// True once the contest's time has run out.
    /// </summary>
    public bool ChallengeTimesUp
    {
        get { return DateTime.Now >= mEndTime; }
    }

    public void Save(SaveLoadManager.SaveLoadRecord record)
    {
        record.GetSaveLoadField("ConfigurationId", true).Integer = mConfigurationId;
        record.GetSaveLoadField("StartTime", true).Date = mStartTime;
        record.GetSaveLoadField("EndTime", true).Date = mEndTime;
        record.GetSaveLoadField("Reward", true).Integer = mReward;
        record.GetSaveLoadField("RewardEarned", true).Boolean = mRewardEarned;
    }
}

using System;

/// <summary>
/// One achievement the player works on: a kind of deed to count, how many are needed, how many
/// are done, the Beymaster points it pays, and for a weekly achievement when it expires. Saved in
/// its own record.
/// </summary>
public class BaseAchievement
{
    private AchievementManager.AchievementType mType;
    private int mCount;
    private int mTarget;
    private int mReward;
    private bool mRewarded;
    private DateTime mExpires;
    private DateTime mStarted;

    public BaseAchievement(AchievementManager.AchievementType type, int target, int reward, DateTime expires)
    {
        mType = type;
        mTarget = target;
        mReward = reward;
        mExpires = expires;
        mStarted = DateTime.Now;
    }

    public BaseAchievement(SaveLoadManager.SaveLoadRecord record)
    {
        mType = (AchievementManager.AchievementType)record.GetSaveLoadField("Type", true).Integer;
        mCount = record.GetSaveLoadField("Count", true).Integer;
        mTarget = record.GetSaveLoadField("Target", true).Integer;
        mReward = record.GetSaveLoadField("Reward", true).Integer;
        mRewarded = record.GetSaveLoadField("Rewarded", true).Boolean;
        mExpires = record.GetSaveLoadField("Expires", true).Date;
        mStarted = record.GetSaveLoadField("Started", true).Date;
    }

    public AchievementManager.AchievementType Type
    {
        get { return mType; }
    }

    public int Count
    {
        get { return mCount; }
    }

    public int Target
    {
        get { return mTarget; }
    }

    public int Reward
    {
        get { return mReward; }
    }

    public bool IsComplete
    {
        get { return mCount >= mTarget; }
    }

    /// <summary>
    /// When the achievement was given to the player.
    /// </summary>
    public DateTime Started
    {
        get { return mStarted; }
    }

    /// <summary>
    /// True once the reward has been paid.
    /// </summary>
    public bool Rewarded
    {
        get { return mRewarded; }
        set { mRewarded = value; }
    }

    public DateTime Expires
    {
        get { return mExpires; }
    }

    /// <summary>
    /// Counts deeds up to the target. Returns true when this call completed the achievement.
    /// </summary>
    public bool AddProgress(int amount)
    {
        if (IsComplete)
        {
            return false;
        }

        mCount = Math.Min(mCount + amount, mTarget);
        return IsComplete;
    }

    public void Save(SaveLoadManager.SaveLoadRecord record)
    {
        record.GetSaveLoadField("Type", true).Integer = (int)mType;
        record.GetSaveLoadField("Count", true).Integer = mCount;
        record.GetSaveLoadField("Target", true).Integer = mTarget;
        record.GetSaveLoadField("Reward", true).Integer = mReward;
        record.GetSaveLoadField("Rewarded", true).Boolean = mRewarded;
        record.GetSaveLoadField("Expires", true).Date = mExpires;
        record.GetSaveLoadField("Started", true).Date = mStarted;
    }
}

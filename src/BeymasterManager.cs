using System;
using System.Collections.Generic;

/// <summary>
/// The player's Beymaster (blader) rank. Beymaster points are kept in the save; the level, its name
/// and the progress to the next level are worked out from them, and some levels unlock a reward.
/// </summary>
public class BeymasterManager
{
    /// <summary>
    /// Points needed for each level: entry n is the threshold of level n + 1.
    /// </summary>
    public static readonly int[] kLevelPoints = { 0, 500, 1500, 3000, 5000, 8000, 12000, 17000, 23000, 30000 };

    /// <summary>
    /// The text key of each level's blader title: "beymaster_level_" and the level.
    /// </summary>
    private const string kLevelNameKey = "beymaster_level_";

    public const int kBattlePointsWin = 100;
    public const int kBattlePointsLoss = 25;

    private static BeymasterManager s_Instance;

    private List<BeymasterLevelUnlock> mUnlocks = new List<BeymasterLevelUnlock>();

    /// <summary>
    /// Raised after AddPoints when the points reach a new level.
    /// </summary>
    public event Action OnBeymasterLevelUp;

    /// <summary>
    /// Raised by AddPoints with the points added.
    /// </summary>
    public event Action<int> OnCollectBeymasterPoints;

    public BeymasterManager()
    {
    }

    public static BeymasterManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new BeymasterManager();
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// Builds the table of level rewards.
    /// </summary>
    public void Initialize()
    {
        mUnlocks.Clear();
        mUnlocks.Add(new BeymasterLevelUnlock(3, BeymasterLevelUnlock.UnlockType.IconSet, 4, 25, 26));
        mUnlocks.Add(new BeymasterLevelUnlock(5, BeymasterLevelUnlock.UnlockType.BladeSkin, 3)); // a configuration
        mUnlocks.Add(new BeymasterLevelUnlock(7, BeymasterLevelUnlock.UnlockType.Arena, 100));
    }

    /// <summary>
    /// The player's level, from the points in the save.
    /// </summary>
    public int Level
    {
        get { return GetLevel(PlayerSaveDataManager.Instance.BeymasterPoints); }
    }

    /// <summary>
    /// The level reached with these points: 1 plus the number of thresholds passed.
    /// </summary>
    public int GetLevel(int points)
    {
        int level = 1;
        while (level < kLevelPoints.Length && points >= kLevelPoints[level])
        {
            ++level;
        }
        return level;
    }

    /// <summary>
    /// How far the player is from the current level's threshold to the next one, 0 to 1; 1 at the
    /// top level.
    /// </summary>
    public float GetLevelProgress()
    {
        int points = PlayerSaveDataManager.Instance.BeymasterPoints;
        int level = GetLevel(points);

        if (level >= kLevelPoints.Length)
        {
            return 1f;
        }

        int start = kLevelPoints[level - 1];
        int end = kLevelPoints[level];
        return (float)(points - start) / (end - start);
    }

    public string GetBladerLevelName()
    {
        return Translator.Instance.Token(kLevelNameKey + Level);
    }

    public bool IsUnlockOnLevel(int level)
    {
        return GetUnlock(level) != null;
    }

    /// <summary>
    /// The reward of this level, or null when the level has none.
    /// </summary>
    public BeymasterLevelUnlock GetUnlock(int level)
    {
        for (int i = 0; i < mUnlocks.Count; ++i)
        {
            if (mUnlocks[i].Level == level)
            {
                return mUnlocks[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Points for one battle: more for a win than for a loss.
    /// </summary>
    public int GetBattlePointReward(bool win)
    {
        return win ? kBattlePointsWin : kBattlePointsLoss;
    }

    /// <summary>
    /// Adds the points to the save and saves, then raises OnCollectBeymasterPoints, and
    /// OnBeymasterLevelUp when the level rose.
    /// </summary>
    public void AddPoints(int points)
    {
        int oldLevel = Level;

        PlayerSaveDataManager.Instance.BeymasterPoints += points;
        PlayerSaveDataManager.Instance.SavePlayerData();

        if (OnCollectBeymasterPoints != null)
        {
            OnCollectBeymasterPoints(points);
        }

        if (Level > oldLevel && OnBeymasterLevelUp != null)
        {
            OnBeymasterLevelUp();
        }
    }
}

using System.Collections.Generic;

/// <summary>
/// A reward unlocked on reaching a Beymaster level: an arena, a blade skin (a configuration) or a
/// set of profile icons, named by the ids in UnlockIdList.
/// </summary>
public class BeymasterLevelUnlock
{
    private int mLevel;
    private List<int> mUnlockIdList;

    public BeymasterLevelUnlock(int level, params int[] unlockIds)
    {
        mLevel = level;
        mUnlockIdList = new List<int>(unlockIds);
    }

    public int Level
    {
        get { return mLevel; }
    }

    public List<int> UnlockIdList
    {
        get { return mUnlockIdList; }
    }
}

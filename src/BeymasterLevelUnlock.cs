using System.Collections.Generic;

/// <summary>
/// A reward unlocked on reaching a Beymaster level: an arena, a blade skin (a configuration) or a
/// set of profile icons, named by the ids in UnlockIdList.
/// </summary>
public class BeymasterLevelUnlock
{
    public enum UnlockType
    {
        Arena,
        BladeSkin,
        IconSet
    }

    private int mLevel;
    private UnlockType mType;
    private List<int> mUnlockIdList;

    public BeymasterLevelUnlock(int level, UnlockType type, params int[] unlockIds)
    {
        mLevel = level;
        mType = type;
        mUnlockIdList = new List<int>(unlockIds);
    }

    public int Level
    {
        get { return mLevel; }
    }

    public UnlockType Type
    {
        get { return mType; }
    }

    public List<int> UnlockIdList
    {
        get { return mUnlockIdList; }
    }
}

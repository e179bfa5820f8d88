using System.IO;

/// <summary>
/// A whole blade as data: the three part ids, the level of each part, and the id of the
/// configuration it came from (-1 when it came from none). Blades are built from it, battles
/// record it, and tournaments save it.
/// </summary>
public class BladeDescription
{
    private int mId = -1;
    private BladePartId mTop;
    private BladePartId mMiddle;
    private BladePartId mBottom;
    private int mTopLevel;
    private int mMiddleLevel;
    private int mBottomLevel;

    public BladeDescription(BladePartId top, BladePartId middle, BladePartId bottom, int topLevel, int middleLevel, int bottomLevel)
    {
        mTop = top;
        mMiddle = middle;
        mBottom = bottom;
        mTopLevel = topLevel;
        mMiddleLevel = middleLevel;
        mBottomLevel = bottomLevel;
    }

    /// <summary>
    /// Reads a description written by Save.
    /// </summary>
    public BladeDescription(SaveLoadManager.SaveLoadField field)
    {
        using (BinaryReader reader = field.BeginStreamRead())
        {
            mId = reader.ReadInt32();
            mTop = ReadPartId(reader, BladeManager.BladePartType.TOP);
            mMiddle = ReadPartId(reader, BladeManager.BladePartType.MIDDLE);
            mBottom = ReadPartId(reader, BladeManager.BladePartType.BOTTOM);
            mTopLevel = reader.ReadInt32();
            mMiddleLevel = reader.ReadInt32();
            mBottomLevel = reader.ReadInt32();
        }
    }

    public int Id
    {
        get { return mId; }
        set { mId = value; }
    }

    public BladePartId Top
    {
        get { return mTop; }
    }

    public BladePartId Middle
    {
        get { return mMiddle; }
    }

    public BladePartId Bottom
    {
        get { return mBottom; }
    }

    public int TopLevel
    {
        get { return mTopLevel; }
        set { mTopLevel = value; }
    }

    public int MiddleLevel
    {
        get { return mMiddleLevel; }
        set { mMiddleLevel = value; }
    }

    public int BottomLevel
    {
        get { return mBottomLevel; }
        set { mBottomLevel = value; }
    }

    public void Save(SaveLoadManager.SaveLoadField field)
    {
        BinaryWriter writer = field.BeginStreamWrite();
        writer.Write(mId);
        WritePartId(writer, mTop);
        WritePartId(writer, mMiddle);
        WritePartId(writer, mBottom);
        writer.Write(mTopLevel);
        writer.Write(mMiddleLevel);
        writer.Write(mBottomLevel);
        field.EndStreamWrite(writer);
    }

    /// <summary>
    /// A copy with the same parts and id, the top at topLevel and the middle and bottom at
    /// otherLevel.
    /// </summary>
    public BladeDescription ChangeLevel(int topLevel, int otherLevel)
    {
        BladeDescription description = new BladeDescription(mTop, mMiddle, mBottom, topLevel, otherLevel, otherLevel);
        description.Id = mId;
        return description;
    }

    /// <summary>
    /// The blade's type from the stats of its three parts, as the blade room shows it.
    /// </summary>
    public Ability.AbilityType GetBladeType()
    {
        BladeManager.BladeStats stats = new BladeManager.BladeStats();
        stats.SetStats(BladeManager.Instance.GetBladeTop(mTop),
                       BladeManager.Instance.GetBladeMiddle(mMiddle),
                       BladeManager.Instance.GetBladeBottom(mBottom));
        return stats.GetBladeType();
    }

    private static void WritePartId(BinaryWriter writer, BladePartId id)
    {
        writer.Write(id.ObjectName ?? string.Empty);
        writer.Write(id.VariantId);
    }

    private static BladePartId ReadPartId(BinaryReader reader, BladeManager.BladePartType type)
    {
        string name = reader.ReadString();
        int variant = reader.ReadInt32();
        return new BladePartId(name, variant, type);
    }
}

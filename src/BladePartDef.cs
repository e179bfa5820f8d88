using System.Collections.Generic;

/// <summary>
/// BladeManager's entry for one loaded blade part: the part asset, its object name and the ids of
/// the variants it comes in.
/// </summary>
public class BladePartDef
{
    private BladePart mPart;
    private string mObjectName;
    private List<int> mVariants = new List<int>();

    public BladePartDef(BladePart part)
    {
        mPart = part;
        mObjectName = part.name;
    }

    public string ObjectName
    {
        get { return mObjectName; }
    }

    public BladePart Part
    {
        get { return mPart; }
    }

    public int NumVariants
    {
        get { return mVariants.Count; }
    }

    public void AddVariant(int variantId)
    {
        mVariants.Add(variantId);
    }

    public BladePartId GetPartIdWithVariantIndex(int index)
    {
        return new BladePartId(mObjectName, mVariants[index], mPart.GetBladePartId().PartType);
    }
}

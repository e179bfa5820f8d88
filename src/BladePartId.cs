/// <summary>
/// Names one blade part in one colour variant: the part's object name, the variant id and the
/// slot the part fits. A value type, so a changed copy never changes the id it was copied from,
/// and two ids with the same three values are equal.
/// </summary>
public struct BladePartId
{
    private string mObjectName;
    private int mVariantId;
    private BladeManager.BladePartType mPartType;

    public BladePartId(string objectName, int variantId, BladeManager.BladePartType partType)
    {
        mObjectName = objectName;
        mVariantId = variantId;
        mPartType = partType;
    }

    public string ObjectName
    {
        get { return mObjectName; }
    }

    public int VariantId
    {
        get { return mVariantId; }
        set { mVariantId = value; }
    }

    public BladeManager.BladePartType PartType
    {
        get { return mPartType; }
    }

    public static bool operator ==(BladePartId a, BladePartId b)
    {
        return a.mObjectName == b.mObjectName && a.mVariantId == b.mVariantId && a.mPartType == b.mPartType;
    }

    public static bool operator !=(BladePartId a, BladePartId b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        return obj is BladePartId && this == (BladePartId)obj;
    }

    public override int GetHashCode()
    {
        int hash = (mObjectName == null) ? 0 : mObjectName.GetHashCode();
        hash = hash * 31 + mVariantId;
        hash = hash * 31 + (int)mPartType;
        return hash;
    }
}

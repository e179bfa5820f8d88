/// <summary>
/// The middle part of a blade (the disk).
/// </summary>
public class BladeDisk : BladePart
{
    protected override BladeManager.BladePartType GetPartType()
    {
        return BladeManager.BladePartType.MIDDLE;
    }
}

using UnityEngine;

/// <summary>
/// The bottom part of a blade (the driver), on which it spins.
/// </summary>
public class BladeDriver : BladePart
{
    public Color RipfireColor = Color.white;
    public bool IsSlingShock;

    protected override BladeManager.BladePartType GetPartType()
    {
        return BladeManager.BladePartType.BOTTOM;
    }
}

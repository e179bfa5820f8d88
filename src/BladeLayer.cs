using UnityEngine;

/// <summary>
/// The top part of a blade (the layer), which also carries the blade's spirit and its UI colour.
/// </summary>
public class BladeLayer : BladePart
{
    public Color UIColor1 = Color.white;
    /// <summary>
    /// A fused layer is a layer and disk in one, so it takes the placeholder disk.
    /// </summary>
    public bool FusedLayer;
    public bool CounterSpin;
    public string SpiritThumb;

    protected override BladeManager.BladePartType GetPartType()
    {
        return BladeManager.BladePartType.TOP;
    }
}

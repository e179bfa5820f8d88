using UnityEngine;

/// <summary>
/// Scales this object's transform from `from` to `to` (see AnimateBase for the timing).
/// </summary>
public class AnimateScale : AnimateBase
{
    public Vector3 from = Vector3.zero;
    public Vector3 to = Vector3.one;

    protected override void Apply(float ratio)
    {
        transform.localScale = from + (to - from) * ratio;
    }
}

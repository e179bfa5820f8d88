using UnityEngine;

/// <summary>
/// Turns this object's local Euler angles from `from` to `to` (see AnimateBase for the timing).
/// </summary>
public class AnimateRotation : AnimateBase
{
    public Vector3 from;
    public Vector3 to;

    protected override void Apply(float ratio)
    {
        transform.localEulerAngles = from + (to - from) * ratio;
    }
}

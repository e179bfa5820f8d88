using UnityEngine;

/// <summary>
/// Resizes this object's RectTransform sizeDelta from `from` to `to` (see AnimateBase for the
/// timing).
/// </summary>
public class AnimateSize : AnimateBase
{
    public Vector2 from;
    public Vector2 to;

    protected override void Apply(float ratio)
    {
        GetComponent<RectTransform>().sizeDelta = Vector2.Lerp(from, to, ratio);
    }
}

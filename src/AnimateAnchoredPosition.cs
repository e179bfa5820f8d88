using UnityEngine;

/// <summary>
/// Moves this object's RectTransform anchoredPosition from `from` to `to` (see AnimateBase for the
/// timing).
/// </summary>
public class AnimateAnchoredPosition : AnimateBase
{
    public Vector2 from;
    public Vector2 to;

    protected override void Apply(float ratio)
    {
        GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(from, to, ratio);
    }
}

using UnityEngine;

/// <summary>
/// Fades this object's CanvasGroup alpha from `from` to `to` (see AnimateBase for the timing).
/// A CanvasGroup is added if the object has none.
/// </summary>
public class AnimateAlpha : AnimateBase
{
    public float from;
    public float to = 1f;

    private CanvasGroup mGroup;

    internal CanvasGroup Group
    {
        get
        {
            if (mGroup == null)
            {
                mGroup = GetComponent<CanvasGroup>();
                if (mGroup == null)
                {
                    mGroup = gameObject.AddComponent<CanvasGroup>();
                }
            }
            return mGroup;
        }
    }

    protected override void Apply(float ratio)
    {
        Group.alpha = Mathf.Lerp(from, to, ratio);
    }
}

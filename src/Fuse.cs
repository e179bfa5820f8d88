using UnityEngine;

/// <summary>
/// Delays the tween components on this object and its children: when the object is enabled, or on
/// Reset, they are held at their start, and once `delay` seconds have passed they all play.
/// </summary>
public class Fuse : MonoBehaviour
{
    public float delay;

    private float mTime;
    private bool mLit;

    void OnEnable()
    {
        Reset();
    }

    /// <summary>
    /// Lights the fuse again. `delay` is read as the time passes, so it may still be changed after
    /// this call.
    /// </summary>
    public void Reset()
    {
        mTime = 0f;
        mLit = true;
        foreach (AnimateBase anim in GetComponentsInChildren<AnimateBase>())
        {
            anim.Hold();
        }
    }

    void Update()
    {
        if (!mLit)
        {
            return;
        }

        mTime += Time.deltaTime;
        if (mTime >= delay)
        {
            mLit = false;
            foreach (AnimateBase anim in GetComponentsInChildren<AnimateBase>())
            {
                anim.Play(null);
            }
        }
    }
}

using System;
using UnityEngine;

/// <summary>
/// Common timing of the tween components (AnimateAlpha, AnimateScale, AnimateAnchoredPosition,
/// AnimateRotation, AnimateSize): after `delay` seconds the value eases from its start to its end
/// over `duration`, then the completion callback runs once. A Fuse above it can hold it at its
/// start and play it later.
/// </summary>
public abstract class AnimateBase : MonoBehaviour
{
    public float duration = 0.35f;
    public float delay;
    public EaseMode easeMode = EaseMode.Out;
    public EaseType easeType = EaseType.Exponential;

    private float mTime;
    private bool mPlaying;
    private Action mOnComplete;

    /// <summary>
    /// Starts again from the start value, which is shown at once, even during the delay.
    /// </summary>
    public void Play(Action onComplete)
    {
        mOnComplete = onComplete;
        mTime = -delay;
        mPlaying = true;
        Apply(0f);
    }

    /// <summary>
    /// Shows the start value and waits for Play.
    /// </summary>
    public void Hold()
    {
        mPlaying = false;
        mOnComplete = null;
        Apply(0f);
    }

    /// <summary>
    /// Sets the animated value at a point of the eased path (0 = start, 1 = end).
    /// </summary>
    protected abstract void Apply(float ratio);

    public void Update()
    {
        if (!mPlaying)
        {
            return;
        }

        mTime += Time.deltaTime;
        if (mTime < 0f)
        {
            return;
        }

        if (mTime >= duration)
        {
            mPlaying = false;
            Apply(1f);
            Action onComplete = mOnComplete;
            mOnComplete = null;
            if (onComplete != null)
            {
                onComplete();
            }
        }
        else
        {
            Apply(Ease.Get(easeMode, easeType)(mTime, 0f, 1f, duration));
        }
    }
}

using UnityEngine;

/// <summary>
/// One float eased from `from` to `to` over a duration, after an optional delay. The owner calls
/// Update once a frame; it advances by Time.deltaTime, returns the new value and dispatches
/// COMPLETE once when the end is reached.
/// </summary>
public class BasicTween : EventDispatcher
{
    public const string COMPLETE = "complete";

    public float from;
    public float to;
    public float value;

    private float mDuration;
    private float mDelay;
    private float mTime;
    private EaseFuntion mEase;
    private bool mComplete;

    public BasicTween(float from, float to, float duration, EaseFuntion ease, float delay = 0f)
    {
        this.from = from;
        this.to = to;
        this.value = from;
        mDuration = duration;
        mDelay = delay;
        mEase = ease;
    }

    /// <summary>
    /// True once the delay has run out and the value has begun to move.
    /// </summary>
    public bool HasStarted
    {
        get { return mDelay <= 0f; }
    }

    public bool IsComplete
    {
        get { return mComplete; }
    }

    /// <summary>
    /// Time left over when the delay runs out is carried into the tween.
    /// </summary>
    public float Update()
    {
        float dTime = Time.deltaTime;
        if (mComplete)
        {
            return value;
        }

        if (mDelay > 0f)
        {
            mDelay -= dTime;
            if (mDelay > 0f)
            {
                return value;
            }
            dTime = -mDelay;
            mDelay = 0f;
        }

        mTime += dTime;
        if (mTime >= mDuration)
        {
            mTime = mDuration;
            value = to;
            mComplete = true;
            DispatchEvent(COMPLETE);
        }
        else
        {
            value = mEase(mTime, from, to - from, mDuration);
        }

        return value;
    }
}

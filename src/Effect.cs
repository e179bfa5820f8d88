using UnityEngine;

/// <summary>
/// A visual effect object played through EffectManager. It lives until it is killed, or stopped
/// and no longer alive; subclasses add their own behaviour in OnInitialized, OnUpdate and OnKilled
/// and may decide IsAlive themselves.
/// </summary>
public class Effect : MonoBehaviour
{
    private bool mKilled;
    private bool mStopped;

    public virtual void Initialize()
    {
        mKilled = false;
        mStopped = false;
        OnInitialized();
    }

    /// <summary>
    /// Alive until stopped or killed.
    /// </summary>
    public virtual bool IsAlive()
    {
        return !mStopped;
    }

    public bool IsKilled()
    {
        return mKilled;
    }

    /// <summary>
    /// Ends the effect: EffectManager removes it on its next update.
    /// </summary>
    public void Kill()
    {
        mKilled = true;
    }

    /// <summary>
    /// Stops emitting. With immediate the effect ends at once, otherwise once it is no longer
    /// alive.
    /// </summary>
    public void Stop(bool immediate)
    {
        mStopped = true;
        if (immediate)
        {
            Kill();
        }
    }

    public void SetEmitterScale(float scale)
    {
        transform.localScale = Vector3.one * scale;
    }

    public void UpdateEffect()
    {
        OnUpdate();
    }

    public void KillEffect()
    {
        OnKilled();
    }

    protected virtual void OnInitialized()
    {
    }

    protected virtual void OnUpdate()
    {
    }

    protected virtual void OnKilled()
    {
    }
}

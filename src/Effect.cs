using UnityEngine;

/// <summary>
/// A visual effect object played through EffectManager. It lives until it is killed, or stopped
/// and no longer alive; a one-shot effect (LifeTime above 0) also ends once it has played that long
/// on the effects' clock (VFXEffectManager). Subclasses add their own behaviour in OnInitialized,
/// OnUpdate and OnKilled and may decide IsAlive themselves.
/// </summary>
public class Effect : MonoBehaviour
{
    /// <summary>
    /// Seconds a one-shot effect plays; 0 for one that runs until stopped.
    /// </summary>
    public float LifeTime;

    private bool mKilled;
    private bool mStopped;
    private float mTime;

    public virtual void Initialize()
    {
        mKilled = false;
        mStopped = false;
        mTime = 0;
        OnInitialized();
    }

    /// <summary>
    /// Alive until stopped or killed, or until its LifeTime has passed.
    /// </summary>
    public virtual bool IsAlive()
    {
        return !mStopped && (LifeTime <= 0 || mTime < LifeTime);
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
        mTime += VFXEffectManager.Instance.GetDeltaTime();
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

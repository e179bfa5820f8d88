/*
 * Keeps a game timer and a time multiplier that slow-motion requests push and release as tokens.
 * Each Update advances the timer and steps any running linear blend of the multiplier. It then
 * pops disposed tokens from the top of the stack and retargets the blend to the top token's
 * multiplier, or 1 when the stack is empty. Unity's time scale follows the multiplier only while a
 * blade is exploding, but audio pitch and the delta times from the getters always follow it.
 * Initialize must run once so the effect system takes its simulation delta from here.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimingManager
{
    /// <summary>
    /// Physics step at normal speed; Update scales it by the time scale.
    /// </summary>
    public const float kFixedUpdateTime = 0.02F;

    private static TimingManager s_Instance;

    private float mTimeMultiplier = 1F;

    private float mTimerTime;

    private bool mTimerRunning;

    /// <summary>
    /// Requests stack up, and only the top token sets the target. A disposed token is removed only
    /// after every token above it is gone.
    /// </summary>
    private Stack<Token> tokens = new Stack<Token>();

    /// <summary>
    /// The multiplier the blend is heading for. Each frame it is compared with the top token's
    /// value to detect a new request.
    /// </summary>
    private float mCurrentTarget = 1F;

    private float mTimeMultiplierTargetValue = 1F;

    private float mTimeMultiplierStartValue;

    private float mTimeMultiplierTransitionTime;

    private float mTimeMultiplierTransitionLength;

    private float mOriginalFixedTimeDelta = 0.02F;

    /// <summary>
    /// Blend speed used once no token is left. It is replaced by a popped token's speed when that
    /// token sets OverrideBackTransition.
    /// </summary>
    private float mBaseTransition = 1F;

    public TimingManager()
    {
    }

    public static TimingManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new TimingManager();
            }
            return s_Instance;
        }
    }

    public void Initialize()
    {
        mTimerRunning = true;
        VFXEffectManager.Instance.SetSimulationTimeDelegate(GetUpdateDeltaTime);
        mOriginalFixedTimeDelta = Time.fixedDeltaTime;
    }

    public void Update(float dTime)
    {
        if (mTimerRunning)
        {
            mTimerTime += dTime;
        }
        // Blending runs only while a length is set. Once the elapsed time reaches that length, the
        // multiplier lands exactly on the target.
        if (mTimeMultiplierTransitionLength > 0.001F)
        {
            mTimeMultiplierTransitionTime += dTime;
            if (mTimeMultiplierTransitionTime >= mTimeMultiplierTransitionLength)
            {
                mTimeMultiplierTransitionLength = 0F;
                mTimeMultiplier = mTimeMultiplierTargetValue;
            }
            else
            {
                // Linear blend: from 1 to 0.25 over 0.75 s, the halfway point gives 1 + (0.25 − 1)
                // × 0.5 = 0.625.
                float t = mTimeMultiplierTransitionTime / mTimeMultiplierTransitionLength;
                mTimeMultiplier = mTimeMultiplierStartValue + (mTimeMultiplierTargetValue - mTimeMultiplierStartValue) * t;
            }
        }
        // Disposed tokens are removed only from the top, so one buried under a live token keeps
        // waiting.
        while (tokens.Count > 0 && tokens.Peek().IsDisposed)
        {
            Token token = tokens.Pop();
            if (token.OverrideBackTransition)
            {
                mBaseTransition = token.TransitionSpeed;
            }
        }
        float value = (tokens.Count != 0) ? tokens.Peek().Multiplier : 1F;
        float transitionSpeed = (tokens.Count != 0) ? tokens.Peek().TransitionSpeed : mBaseTransition;
        if (mCurrentTarget != value)
        {
            // A speed of float.MaxValue means switching at once, with no blend.
            if (transitionSpeed == float.MaxValue)
            {
                mCurrentTarget = value;
                mTimeMultiplier = value;
                mTimeMultiplierTransitionTime = 0F;
                mTimeMultiplierTransitionLength = 0F;
            }
            else
            {
                // The blend starts from the current, possibly mid-blend, multiplier. Its length is
                // the distance between the old and new targets times the speed, so 1 to 0.25 at
                // speed 1 lasts 0.75 s.
                mTimeMultiplierStartValue = mTimeMultiplier;
                mTimeMultiplierTargetValue = value;
                mTimeMultiplierTransitionTime = 0F;
                mTimeMultiplierTransitionLength = Mathf.Abs(value - mCurrentTarget) * transitionSpeed;
                mCurrentTarget = value;
            }
        }
        // Outside an explosion the engine runs at normal speed even while a token is active; only
        // pitch and the getters slow down.
        if ((BladeManager.Instance.GetLocalBlade() != null && BladeManager.Instance.GetLocalBlade().IsExploding) || (BladeManager.Instance.GetRemoteBlade() != null && BladeManager.Instance.GetRemoteBlade().IsExploding))
        {
            Time.timeScale = mTimeMultiplier;
            Time.fixedDeltaTime = kFixedUpdateTime * Time.timeScale;
        }
        else
        {
            Time.timeScale = 1F;
            Time.fixedDeltaTime = kFixedUpdateTime * Time.timeScale;
        }
        AudioManager.Instance.SetPitch(mTimeMultiplier);
    }

    public void StartTimer(bool reset)
    {
        if (reset)
        {
            mTimerTime = 0F;
        }
        mTimerRunning = true;
    }

    public void StopTimer()
    {
        mTimerRunning = false;
    }

    public float GetTimerValue()
    {
        return mTimerTime;
    }

    public float GetMultiplier()
    {
        return mTimeMultiplier;
    }

    /// <summary>
    /// Callers keep the token and call Dispose on it to end their request. The default transition
    /// speed is 1.
    /// </summary>
    public Token ModifyTime(float multiplier)
    {
        return ModifyTime(multiplier, 1F);
    }

    public Token ModifyTime(float multiplier, float transitionSpeed)
    {
        Token token = new Token(multiplier, transitionSpeed);
        tokens.Push(token);
        return token;
    }

    public float GetFixedUpdateDeltaTime()
    {
        return kFixedUpdateTime * mTimeMultiplier * GameTuningValues.Instance.GameSpeedMultiplier;
    }

    public float GetUpdateDeltaTime()
    {
        return Time.unscaledDeltaTime * mTimeMultiplier * GameTuningValues.Instance.GameSpeedMultiplier;
    }
    
    public class Token
    {
        public readonly float Multiplier;
        public float TransitionSpeed;
        public bool OverrideBackTransition;

        public Token(float multiplier, float transitionSpeed)
        {
            Multiplier = multiplier;
            TransitionSpeed = transitionSpeed;
        }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}

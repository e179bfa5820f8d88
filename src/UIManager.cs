using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the UI camera and the full-screen fade. FadeOut covers the screen and FadeIn uncovers it
/// over a duration of unscaled time; every fade calls its callback once its own time has passed
/// (at once for a duration of 0), even when a later fade has taken over the screen.
/// </summary>
public class UIManager
{
    public delegate void FadeCompleteDelegate();

    private class PendingFade
    {
        public float mTimeLeft;
        public FadeCompleteDelegate mCallback;
    }

    private static UIManager s_Instance;

    private Camera mUICamera;

    /// <summary>
    /// 0 = screen clear, 1 = fully covered.
    /// </summary>
    private float mFadeAlpha;
    private float mFadeFrom;
    private float mFadeTo;
    private float mFadeTime;
    private float mFadeDuration;

    private List<PendingFade> mPendingFades = new List<PendingFade>();

    public UIManager()
    {
    }

    public static UIManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new UIManager();
            }
            return s_Instance;
        }
    }

    public Camera UICamera
    {
        get { return mUICamera; }
    }

    public void Initialize()
    {
        GameObject cameraObject = new GameObject("UICamera");
        mUICamera = cameraObject.AddComponent<Camera>();
        mFadeAlpha = 0f;
        mFadeTo = 0f;
        mPendingFades.Clear();
    }

    /// <summary>
    /// Uncovers the screen. With fadeScreen false only the timing (and the callback) runs.
    /// blockInput has no effect here: nothing reads input while a fade runs.
    /// </summary>
    public void FadeIn(bool fadeScreen, bool blockInput, float duration, FadeCompleteDelegate callback = null)
    {
        StartFade(fadeScreen ? 0f : mFadeTo, duration, callback);
    }

    /// <summary>
    /// Covers the screen, then calls the callback; the screen stays covered until a FadeIn.
    /// </summary>
    public void FadeOut(bool fadeScreen, bool blockInput, float duration, FadeCompleteDelegate callback)
    {
        StartFade(fadeScreen ? 1f : mFadeTo, duration, callback);
    }

    public void Update(float unscaledDeltaTime)
    {
        if (mFadeTime < mFadeDuration)
        {
            mFadeTime = Mathf.Min(mFadeTime + unscaledDeltaTime, mFadeDuration);
            mFadeAlpha = Mathf.Lerp(mFadeFrom, mFadeTo, mFadeTime / mFadeDuration);
        }

        // Callbacks often start new fades, so the list is copied before any runs.
        List<PendingFade> due = new List<PendingFade>();
        foreach (PendingFade fade in mPendingFades)
        {
            fade.mTimeLeft -= unscaledDeltaTime;
            if (fade.mTimeLeft <= 0f)
            {
                due.Add(fade);
            }
        }

        foreach (PendingFade fade in due)
        {
            mPendingFades.Remove(fade);
            fade.mCallback();
        }
    }

    private void StartFade(float to, float duration, FadeCompleteDelegate callback)
    {
        mFadeFrom = mFadeAlpha;
        mFadeTo = to;
        mFadeTime = 0f;
        mFadeDuration = duration;

        if (duration <= 0f)
        {
            mFadeAlpha = to;
            if (callback != null)
            {
                callback();
            }
            return;
        }

        if (callback != null)
        {
            mPendingFades.Add(new PendingFade { mTimeLeft = duration, mCallback = callback });
        }
    }
}

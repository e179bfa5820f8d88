/*
 * Pure functions that turn elapsed time into an eased value between a start and an end. Get
 * returns one as an EaseFuntion for a mode and type, while DialogController.SlideUp calls
 * ExpoEaseOut directly, with time clamped to the duration.
 */
using UnityEngine;

/// <summary>
/// Standard easing curves (t = time so far, b = start, c = change, d = duration), usable as
/// EaseFuntion. Each returns b at t = 0 and b + c at t = d.
/// </summary>
public static class Ease
{
    public static float QuadEaseOut(float t, float b, float c, float d)
    {
        // With t scaled to 0..1, t*(t-2) runs from 0 to -1, so negating it gives 0..c; at t = d/2
        // the result is b + 0.75c.
        t /= d;
        return -c * t * (t - 2f) + b;
    }

    public static float QuartEaseIn(float t, float b, float c, float d)
    {
        t /= d;
        return c * t * t * t * t + b;
    }

    public static float QuartEaseOut(float t, float b, float c, float d)
    {
        // Shifting t to -1..0 makes t^4 fall from 1 to 0, so the value starts fast and settles at
        // b + c.
        t = t / d - 1f;
        return -c * (t * t * t * t - 1f) + b;
    }

    public static float QuartEaseInOut(float t, float b, float c, float d)
    {
        // Measuring t in half-durations gives 0..2: below 1 a quartic ease-in up to c/2, then a
        // mirrored half from t - 2.
        t /= d / 2f;
        if (t < 1f)
        {
            return c / 2f * t * t * t * t + b;
        }
        t -= 2f;
        return -c / 2f * (t * t * t * t - 2f) + b;
    }

    public static float QuintEaseOut(float t, float b, float c, float d)
    {
        t = t / d - 1f;
        return c * (t * t * t * t * t + 1f) + b;
    }

    public static float ExpoEaseIn(float t, float b, float c, float d)
    {
        // 2^(10(t/d-1)) is 1/1024 at t = 0, never 0, so the start is returned exactly.
        return (t == 0f) ? b : c * Mathf.Pow(2f, 10f * (t / d - 1f)) + b;
    }

    public static float ExpoEaseOut(float t, float b, float c, float d)
    {
        // At t = d the formula would stop 1/1024 of c short, so the exact end is returned.
        return (t == d) ? b + c : c * (-Mathf.Pow(2f, -10f * t / d) + 1f) + b;
    }

    public static float ExpoEaseInOut(float t, float b, float c, float d)
    {
        if (t == 0f)
        {
            return b;
        }
        if (t == d)
        {
            return b + c;
        }
        t /= d / 2f;
        if (t < 1f)
        {
            return c / 2f * Mathf.Pow(2f, 10f * (t - 1f)) + b;
        }
        t -= 1f;
        return c / 2f * (-Mathf.Pow(2f, -10f * t) + 2f) + b;
    }

    /// <summary>
    /// The curve for a mode and type pair, as the GameObject animation extensions name them.
    /// </summary>
    public static EaseFuntion Get(EaseMode mode, EaseType type)
    {
        // Every type but Exponential gets the quartic curves.
        if (type == EaseType.Exponential)
        {
            switch (mode)
            {
                case EaseMode.In:
                    return ExpoEaseIn;
                case EaseMode.Out:
                    return ExpoEaseOut;
                default:
                    return ExpoEaseInOut;
            }
        }

        switch (mode)
        {
            case EaseMode.In:
                return QuartEaseIn;
            case EaseMode.Out:
                return QuartEaseOut;
            default:
                return QuartEaseInOut;
        }
    }
}

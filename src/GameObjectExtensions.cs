/*
 * Gives GameObject short calls that start a tween, plus lookups of components on named direct
 * children. Each Animate*To follows one path: GetOrAdd finds or adds that tween kind's component
 * on the object, the caller fills in from and to, and Play copies duration, easing and delay onto
 * it before starting it. The component is reused, so a second call on the same object overwrites
 * the first call's values and restarts it from wherever the object now is.
 */
using System;
using UnityEngine;

/// <summary>
/// Tween and child-lookup helpers called on GameObject. Each Animate*To reuses the object's own
/// tween component of that kind (or adds one), so a new call takes over from a running one.
/// </summary>
public static class GameObjectExtensions
{
    public static void AnimateAlphaTo(this GameObject go, float to, float duration, EaseMode mode, EaseType type, float? from = null, float delay = 0f)
    {
        AnimateAlpha anim = GetOrAdd<AnimateAlpha>(go);
        // With no from given, the tween starts at the alpha currently read through anim.Group, so
        // a fade cut off halfway goes on from its present value rather than jumping.
        anim.from = from.HasValue ? from.Value : anim.Group.alpha;
        anim.to = to;
        Play(anim, duration, mode, type, delay, null);
    }

    public static void AnimateScaleTo(this GameObject go, Vector3 to, float duration = 0.35f, EaseMode mode = EaseMode.Out, EaseType type = EaseType.Exponential)
    {
        AnimateScale anim = GetOrAdd<AnimateScale>(go);
        // Scale always starts from the current localScale. This call takes no from, delay or
        // callback, so it passes 0 and null to Play.
        anim.from = go.transform.localScale;
        anim.to = to;
        Play(anim, duration, mode, type, 0f, null);
    }

    public static void AnimateRotationTo(this GameObject go, Vector3 to, float duration, EaseMode mode, EaseType type)
    {
        AnimateRotation anim = GetOrAdd<AnimateRotation>(go);
        anim.from = go.transform.localEulerAngles;
        anim.to = to;
        Play(anim, duration, mode, type, 0f, null);
    }

    public static void AnimateUIPositionTo(this GameObject go, Vector2 to, float duration, EaseMode mode, EaseType type, Vector2? from = null, float delay = 0f, Action onComplete = null)
    {
        AnimateAnchoredPosition anim = GetOrAdd<AnimateAnchoredPosition>(go);
        // When from is omitted, the object must have a RectTransform. Otherwise GetComponent
        // returns null and reading anchoredPosition throws.
        anim.from = from.HasValue ? from.Value : go.GetComponent<RectTransform>().anchoredPosition;
        anim.to = to;
        Play(anim, duration, mode, type, delay, onComplete);
    }

    public static void AnimateSizeTo(this GameObject go, Vector2 to, float duration, EaseMode mode, EaseType type, Vector2? from = null, float delay = 0f, Action onComplete = null)
    {
        AnimateSize anim = GetOrAdd<AnimateSize>(go);
        anim.from = from.HasValue ? from.Value : go.GetComponent<RectTransform>().sizeDelta;
        anim.to = to;
        Play(anim, duration, mode, type, delay, onComplete);
    }

    /// <summary>
    /// The component T on the direct child called `name`, or null when there is none.
    /// </summary>
    public static T FindHidden<T>(this GameObject go, string name) where T : Component
    {
        // Transform.Find looks only at direct children, or follows a path when the name contains
        // '/', so deeper descendants are not found by a plain name.
        Transform child = go.transform.Find(name);
        if (child == null)
        {
            return null;
        }
        return child.GetComponent<T>();
    }

    /// <summary>
    /// As FindHidden, but adds a T (and the child itself) when it is missing.
    /// </summary>
    public static T FindOrAddHidden<T>(this GameObject go, string name) where T : Component
    {
        T found = go.FindHidden<T>(name);
        if (found != null)
        {
            return found;
        }

        // FindHidden gives null both when the child is missing and when it lacks a T. Looking the
        // child up again tells the two apart, so an existing child is reused rather than
        // duplicated.
        Transform child = go.transform.Find(name);
        if (child == null)
        {
            GameObject childObject = new GameObject(name);
            // Passing false keeps the new child's local position, rotation and scale at their
            // defaults relative to the parent, instead of preserving its world placement.
            childObject.transform.SetParent(go.transform, false);
            child = childObject.transform;
        }
        return child.gameObject.AddComponent<T>();
    }

    private static T GetOrAdd<T>(GameObject go) where T : Component
    {
        T anim = go.GetComponent<T>();
        if (anim == null)
        {
            anim = go.AddComponent<T>();
        }
        return anim;
    }

    private static void Play(AnimateBase anim, float duration, EaseMode mode, EaseType type, float delay, Action onComplete)
    {
        // All settings are written before Play is called, so Play starts with this call's values
        // rather than those of an earlier tween on the same component.
        anim.duration = duration;
        anim.easeMode = mode;
        anim.easeType = type;
        anim.delay = delay;
        anim.Play(onComplete);
    }
}

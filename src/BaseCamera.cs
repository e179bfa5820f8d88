using UnityEngine;

/// <summary>
/// A camera as values: where it is and what it looks at, worked out each step. LOOKAT sits at an
/// offset from its target (or the origin) and looks at a second target (or a fixed point);
/// FIRSTPERSON sits behind the first target looking past it at the second, closer in when they
/// are near each other. FlyByCamera does FLYBY.
/// </summary>
public class BaseCamera
{
    public enum CameraType
    {
        FLYBY,
        LOOKAT,
        FIRSTPERSON
    }

    /// <summary>
    /// FIRSTPERSON moves from its near offset to its far offset as the targets part up to this
    /// distance.
    /// </summary>
    private const float k_FarDistance = 8.0f;

    protected Transform mTarget;
    protected Transform mTarget2;
    protected Vector3 mParams;
    protected Vector3 mParams2;
    /// <summary>
    /// Time to close most of the gap to where the camera should be; 0 snaps.
    /// </summary>
    protected float mSmoothTime;
    private bool mPlaced;

    public BaseCamera(CameraType type, Transform target, Transform target2, float smoothTime, Vector3 params1, Vector3 params2)
    {
        Type = type;
        mTarget = target;
        mTarget2 = target2;
        mSmoothTime = smoothTime;
        mParams = params1;
        mParams2 = params2;
    }

    public CameraType Type { get; private set; }
    public Vector3 Position { get; private set; }
    public Vector3 LookAt { get; private set; }

    public virtual void Update(float dTime)
    {
        if (Type == CameraType.FIRSTPERSON && mTarget != null && mTarget2 != null)
        {
            Vector3 from = mTarget.position;
            Vector3 to = mTarget2.position;
            Vector3 flat = to - from;
            flat.y = 0;
            float distance = flat.magnitude;
            Vector3 dir = distance > 0.001f ? flat / distance : Vector3.forward;
            Vector3 offset = mParams + (mParams2 - mParams) * Mathf.Clamp01(distance / k_FarDistance);
            MoveTo(from - dir * offset.x + Vector3.up * offset.y, (from + to) * 0.5f, dTime);
        }
        else
        {
            Vector3 basePos = mTarget != null ? mTarget.position : Vector3.zero;
            Vector3 lookAt = mTarget2 != null ? mTarget2.position : mParams2;
            MoveTo(basePos + mParams, lookAt, dTime);
        }
    }

    /// <summary>
    /// Moves toward the wanted place, snapping the first time.
    /// </summary>
    protected void MoveTo(Vector3 position, Vector3 lookAt, float dTime)
    {
        if (!mPlaced || mSmoothTime <= 0)
        {
            Position = position;
            LookAt = lookAt;
            mPlaced = true;
            return;
        }

        float t = 1.0f - (float)System.Math.Exp(-dTime / mSmoothTime);
        Position += (position - Position) * t;
        LookAt += (lookAt - LookAt) * t;
    }
}

using UnityEngine;

/// <summary>
/// Circles its target. Its params are (turns per second, height, distance) and can be blended to
/// new ones over a time, after a delay.
/// </summary>
public class FlyByCamera : BaseCamera
{
    private Vector3 mCurrent;
    private Vector3 mFrom;
    private Vector3 mTo;
    private float mBlendTime;
    private float mBlendLength;
    private float mDelay;
    private float mAngle;

    public FlyByCamera(Transform target, float smoothTime, Vector3 params1, Vector3 params2)
        : base(CameraType.FLYBY, target, null, smoothTime, params1, params2)
    {
        mCurrent = params1;
        ModifyParams(params1, params2, 0);
    }

    public Vector3 GetCurrentParams()
    {
        return mCurrent;
    }

    /// <summary>
    /// Blends from the given params to the new ones over time seconds, starting after delay.
    /// </summary>
    public void ModifyParams(Vector3 from, Vector3 to, float time, float delay = 0)
    {
        mFrom = from;
        mTo = to;
        mBlendLength = time;
        mBlendTime = 0;
        mDelay = delay;
        mCurrent = from;
    }

    public void ModifyParams(Vector3 to, float time, float delay)
    {
        ModifyParams(mCurrent, to, time, delay);
    }

    public override void Update(float dTime)
    {
        if (mDelay > 0)
        {
            mDelay -= dTime;
        }
        else
        {
            mBlendTime += dTime;
            mCurrent = mBlendLength > 0 ? mFrom + (mTo - mFrom) * Mathf.Clamp01(mBlendTime / mBlendLength) : mTo;
        }

        mAngle += mCurrent.x * 2.0f * Mathf.PI * dTime;
        Vector3 center = mTarget != null ? mTarget.position : Vector3.zero;
        Vector3 offset = new Vector3(Mathf.Sin(mAngle) * mCurrent.z, mCurrent.y, -(float)System.Math.Cos(mAngle) * mCurrent.z);
        MoveTo(center + offset, center, dTime);
    }
}

using UnityEngine;

/// <summary>
/// Moves a blade over the arena floor in fixed steps. The floor's slope (from ArenaManager) pulls
/// it toward the centre, its spin drives it forward at a speed set by its agility and curves its
/// path, and the arena rim bounces it back. It keeps the previous step's position so the drawn
/// position can be interpolated between steps.
/// </summary>
public class MoveComponent
{
    public const float kSlingShockSpeedFactor = 2.5f;
    public const float kChargeSpeedFactor = 1.5f;

    /// <summary>
    /// A launch speed of this much or more starts the blade at full spin.
    /// </summary>
    private const float k_FullLaunchSpeed = 50.0f;
    private const float k_LaunchSpeedScale = 0.1f;
    private const float k_Gravity = 9.8f;
    private const float k_TurnRate = 1.2f;
    private const float k_SpeedResponse = 0.8f;
    private const float k_RimElasticity = 0.6f;
    private const float k_LaunchAreaShare = 0.8f;
    private const float k_AgilityShare = 0.5f;
    private const float k_DyingFriction = 2.0f;
    private const float k_MaxWobbleAngle = 15.0f;
    private const float k_WobbleSpin = 0.3f;
    private const float k_WobbleRate = 720.0f;
    private const float k_ChargeTime = 1.5f;

    private BeyBlade mBlade;
    private Vector3 mPosition;
    private Vector3 mPrevPosition;
    private Vector3 mVelocity;
    private float mWobbleAngle;
    private BeyBlade mChargeTarget;
    private float mChargeTime;
    private float mChargeSpeedFactor;
    /// <summary>
    /// Blades spin right: seen from above their paths curve clockwise.
    /// </summary>
    private const float k_SpinDirection = 1.0f;

    public MoveComponent(BeyBlade blade)
    {
        mBlade = blade;
        Reset();
    }

    public Vector3 Position
    {
        get { return mPosition; }
        set { mPosition = value; }
    }

    public Vector3 Velocity
    {
        get { return mVelocity; }
        set { mVelocity = value; }
    }

    public void Reset()
    {
        mPosition = new Vector3(0, ArenaManager.Instance.GetGroundYValueAtLocation(Vector3.zero), 0);
        mPrevPosition = mPosition;
        mVelocity = Vector3.zero;
        mWobbleAngle = 0;
        mChargeTime = 0;
    }

    /// <summary>
    /// Puts the blade down at pos (kept inside the arena), heading along dir flattened onto the
    /// floor. The speed sets both how fast it starts and how much spin it gets.
    /// </summary>
    public void Launch(Vector3 pos, Vector3 dir, float speed)
    {
        float maxRadius = ArenaManager.Instance.GetArenaRadius() * k_LaunchAreaShare - mBlade.ModelComponent.Radius;
        pos.y = 0;
        if (pos.magnitude > maxRadius)
        {
            pos = pos.normalized * maxRadius;
        }
        pos.y = ArenaManager.Instance.GetGroundYValueAtLocation(pos);

        dir.y = 0;
        if (dir.sqrMagnitude < 0.0001f)
        {
            dir = new Vector3(-pos.x, 0, -pos.z);
        }
        if (dir.sqrMagnitude < 0.0001f)
        {
            dir = Vector3.forward;
        }
        dir.Normalize();

        mPosition = pos;
        mPrevPosition = pos;
        mVelocity = dir * speed * k_LaunchSpeedScale;
        mBlade.Attributes.SetSpin(speed / k_FullLaunchSpeed);
        ApplyTransforms(1.0f);
    }

    public void StartUpdate()
    {
        mPrevPosition = mPosition;
    }

    public void Update(float dTime)
    {
        float spin = mBlade.Attributes.GetSpin();

        // The floor's slope: on a surface with normal n, gravity pulls along the floor by g * n.xz / n.y.
        Vector3 normal = ArenaManager.Instance.GetGroundNormalAtLocation(mPosition);
        mVelocity += new Vector3(normal.x, 0, normal.z) * (k_Gravity / Mathf.Max(normal.y, 0.1f)) * dTime;

        // Spin drives the blade toward its running speed and curves its path; on an attack run it
        // heads straight for its target, faster.
        float runSpeed = GetRunSpeed();
        float speed = mVelocity.magnitude;
        Vector3 heading = speed > 0.001f ? mVelocity / speed : new Vector3(-mPosition.z, 0, mPosition.x).normalized;
        speed += (runSpeed - speed) * Mathf.Min(1.0f, k_SpeedResponse * dTime);
        Vector3 toTarget = mChargeTarget != null ? mChargeTarget.MoveComponent.Position - mPosition : Vector3.zero;
        toTarget.y = 0;
        if (mChargeTime > 0 && toTarget.sqrMagnitude > 0.0001f)
        {
            mChargeTime -= dTime;
            heading = toTarget.normalized;
            speed = Mathf.Max(speed, runSpeed * mChargeSpeedFactor);
        }
        else
        {
            Quaternion turn = new Quaternion();
            turn.eulerAngles = new Vector3(0, k_SpinDirection * k_TurnRate * spin * dTime * Mathf.Rad2Deg, 0);
            heading = turn * heading;
        }
        mVelocity = heading * speed;

        mPosition += mVelocity * dTime;
        KeepInsideArena();
        mPosition.y = ArenaManager.Instance.GetGroundYValueAtLocation(mPosition);

        // Low spin makes the blade wobble, more the closer it gets to stopping.
        mWobbleAngle = spin < k_WobbleSpin ? (k_WobbleSpin - spin) / k_WobbleSpin * k_MaxWobbleAngle : 0;
    }

    /// <summary>
    /// Once out, the blade slides to a stop and tips over.
    /// </summary>
    public void UpdateDying(float dTime)
    {
        mVelocity *= Mathf.Max(0, 1.0f - k_DyingFriction * dTime);
        mPosition += mVelocity * dTime;
        KeepInsideArena();
        mPosition.y = ArenaManager.Instance.GetGroundYValueAtLocation(mPosition);
        mWobbleAngle = Mathf.Min(90.0f, mWobbleAngle + 90.0f * dTime);
    }

    /// <summary>
    /// Heads straight for the target at speedFactor times the running speed, until it hits or for
    /// at most 1.5 seconds.
    /// </summary>
    public void Charge(BeyBlade target, float speedFactor)
    {
        mChargeTarget = target;
        mChargeTime = k_ChargeTime;
        mChargeSpeedFactor = speedFactor;
    }

    public void EndCharge()
    {
        mChargeTime = 0;
    }

    /// <summary>
    /// On a run at its target (Charge) that has not hit yet.
    /// </summary>
    public bool IsCharging
    {
        get { return mChargeTime > 0; }
    }

    /// <summary>
    /// BladeSpeedMinimum plus BladeSpeedMultiplier times half the agility, scaled by the spin.
    /// </summary>
    private float GetRunSpeed()
    {
        GameTuningValues tuning = GameTuningValues.Instance;
        float agility = Mathf.Max(0, mBlade.Stats.Agility);
        return (tuning.BladeSpeedMinimum + tuning.BladeSpeedMultiplier * agility * k_AgilityShare) * mBlade.Attributes.GetSpin();
    }

    /// <summary>
    /// Places the blade between the last two steps (t = 0 the previous, 1 the current) and tilts it
    /// to the floor and its wobble.
    /// </summary>
    public void ApplyTransforms(float t)
    {
        Transform transform = mBlade.transform;
        transform.position = mPrevPosition + (mPosition - mPrevPosition) * t;

        Vector3 normal = ArenaManager.Instance.GetGroundNormalAtLocation(mPosition);
        Quaternion tilt = new Quaternion();
        tilt.eulerAngles = new Vector3((float)System.Math.Atan2(normal.z, normal.y) * Mathf.Rad2Deg, 0, -(float)System.Math.Atan2(normal.x, normal.y) * Mathf.Rad2Deg);
        mBlade.TiltTransform.localRotation = tilt;

        // The wobble leans the blade by its angle toward a direction that circles with the spin.
        Quaternion wobble = new Quaternion();
        wobble.eulerAngles = new Vector3(mWobbleAngle, Time.time * k_WobbleRate * k_SpinDirection, 0);
        mBlade.WobbleTiltTransform.localRotation = wobble;
    }

    /// <summary>
    /// The rim: a blade past it is put back and its outward speed reflected with some loss.
    /// </summary>
    private void KeepInsideArena()
    {
        float limit = ArenaManager.Instance.GetArenaRadius() - mBlade.ModelComponent.Radius;
        Vector3 flat = new Vector3(mPosition.x, 0, mPosition.z);
        float radius = flat.magnitude;
        if (radius > limit)
        {
            Vector3 outward = flat / radius;
            mPosition = new Vector3(outward.x * limit, mPosition.y, outward.z * limit);
            float outSpeed = Vector3.Dot(mVelocity, outward);
            if (outSpeed > 0)
            {
                mVelocity -= (1.0f + k_RimElasticity) * outSpeed * outward;
            }
        }
    }
}

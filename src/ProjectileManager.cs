using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shots that fly at a blade, such as the spirit attack. Each step a shot turns toward its target
/// by its homing share and falls by its gravity; on reaching the target it runs its hit action.
/// Shots are values only: nothing is drawn for them.
/// </summary>
public class ProjectileManager
{
    public const float kSpiritSpeed = 12.0f;
    public const float kSpiritRadius = 0.25f;

    /// <summary>
    /// Sent as a byte in CreateProjectileMessage.
    /// </summary>
    public enum EffectId
    {
        None = 0,
        SpiritAttack = 1,
        SpiritHit = 2,
    }

    private const float k_MaxLifeTime = 3.0f;

    private class Projectile
    {
        public Vector3 mPos;
        public Vector3 mVel;
        public float mHoming;
        public float mGravity;
        public float mRadius;
        public int mTarget;
        public Vector3 mHitOffset;
        public float mTime;
        public System.Action<BeyBlade> mOnHit;
    }

    private static ProjectileManager s_Instance;

    private List<Projectile> mProjectiles = new List<Projectile>();

    public static ProjectileManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new ProjectileManager();
            }

            return s_Instance;
        }
    }

    public void Initialize()
    {
        mProjectiles.Clear();
    }

    /// <summary>
    /// Fires a shot at the blade with the target id. onHit runs with that blade when it lands.
    /// </summary>
    public void Fire(Vector3 pos, Vector3 vel, float homing, float gravity, float radius, int target,
        Vector3 hitOffset, System.Action<BeyBlade> onHit)
    {
        Projectile projectile = new Projectile();
        projectile.mPos = pos;
        projectile.mVel = vel;
        projectile.mHoming = homing;
        projectile.mGravity = gravity;
        projectile.mRadius = radius;
        projectile.mTarget = target;
        projectile.mHitOffset = hitOffset;
        projectile.mOnHit = onHit;
        mProjectiles.Add(projectile);
    }

    public void StartUpdate()
    {
    }

    public void Update(float dTime)
    {
        for (int i = mProjectiles.Count - 1; i >= 0; --i)
        {
            Projectile projectile = mProjectiles[i];
            projectile.mTime += dTime;

            BeyBlade target = BladeManager.Instance.GetLocalBlade();
            if (target == null || target.Id != projectile.mTarget)
            {
                target = BladeManager.Instance.GetRemoteBlade();
            }

            // A shot whose target is gone or out, or that flies too long, is dropped.
            if (target == null || target.Id != projectile.mTarget || target.GetState() != BeyBlade.BeyBladeState.ACTIVE
                || projectile.mTime > k_MaxLifeTime)
            {
                mProjectiles.RemoveAt(i);
                continue;
            }

            Vector3 aim = target.MoveComponent.Position + projectile.mHitOffset;
            Vector3 toTarget = aim - projectile.mPos;
            float speed = projectile.mVel.magnitude;
            if (toTarget.sqrMagnitude > 0.000001f && speed > 0.001f)
            {
                Vector3 heading = projectile.mVel / speed;
                Vector3 dir = (heading + (toTarget.normalized - heading) * Mathf.Clamp01(projectile.mHoming)).normalized;
                projectile.mVel = dir * speed;
            }
            projectile.mVel += Vector3.down * projectile.mGravity * dTime;
            projectile.mPos += projectile.mVel * dTime;

            if ((aim - projectile.mPos).magnitude < projectile.mRadius + target.ModelComponent.Radius)
            {
                mProjectiles.RemoveAt(i);
                if (projectile.mOnHit != null)
                {
                    projectile.mOnHit(target);
                }
            }
        }
    }

    public void EndUpdate()
    {
    }

    public void SetInterpolatedPos(float t)
    {
    }
}

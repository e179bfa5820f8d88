using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shots that fly at a blade, such as the spirit attack. A shot is made from the
/// CreateProjectileMessage that describes it, so every side flies the same one. Each step it turns
/// toward its target by its homing share and falls by its gravity; on reaching the target it plays
/// its hit effect and does what its EffectId says. Its own effect follows it, placed between steps.
/// </summary>
public class ProjectileManager
{
    public const float kSpiritSpeed = 12.0f;
    public const float kSpiritRadius = 0.25f;

    /// <summary>
    /// Sent as a byte in CreateProjectileMessage. Each id but None has an effect prefab at
    /// VFX/Projectiles/&lt;id&gt;.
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
        public Vector3 mPrevPos;
        public Vector3 mVel;
        public float mHoming;
        public float mGravity;
        public float mRadius;
        public int mTarget;
        public Vector3 mHitOffset;
        public float mTime;
        public EffectId mEffectId;
        public EffectId mHitEffectId;
        public Effect mEffect;
    }

    private static ProjectileManager s_Instance;

    private List<Projectile> mProjectiles = new List<Projectile>();
    private Effect[] mEffects;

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
        NetworkMessageManager.Instance.RegisterMessageHandler((int)NetworkMessageType.CREATE_PROJECTILE, new CreateProjectileMessage(), HandleCreateProjectileMessage);

        mEffects = new Effect[System.Enum.GetValues(typeof(EffectId)).Length];
        for (int i = 1; i < mEffects.Length; ++i)
        {
            mEffects[i] = Resources.Load<GameObject>("VFX/Projectiles/" + (EffectId)i).GetComponent<Effect>();
        }
    }

    /// <summary>
    /// Sends the shot out; it exists once its message is handled.
    /// </summary>
    public void CreateProjectile(Vector3 pos, Vector3 vel, float homing, float gravity, float radius, int target,
        EffectId effect, EffectId hitEffect, Vector3 hitOffset)
    {
        NetworkMessageManager.Instance.SendMessage((int)NetworkMessageType.CREATE_PROJECTILE,
            new CreateProjectileMessage(pos, vel, homing, gravity, radius, target, effect, hitEffect, hitOffset), true);
    }

    /// <summary>
    /// Drops every shot in flight.
    /// </summary>
    public void Clear()
    {
        for (int i = mProjectiles.Count - 1; i >= 0; --i)
        {
            Remove(i);
        }
    }

    public void StartUpdate()
    {
        foreach (Projectile projectile in mProjectiles)
        {
            projectile.mPrevPos = projectile.mPos;
        }
    }

    public void Update(float dTime)
    {
        for (int i = mProjectiles.Count - 1; i >= 0; --i)
        {
            Projectile projectile = mProjectiles[i];
            projectile.mTime += dTime;

            BeyBlade target = GetBlade(projectile.mTarget);

            // A shot whose target is gone or out, or that flies too long, is dropped.
            if (target == null || target.GetState() != BeyBlade.BeyBladeState.ACTIVE || projectile.mTime > k_MaxLifeTime)
            {
                Remove(i);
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
                Remove(i);
                Hit(projectile, target);
            }
        }
    }

    public void EndUpdate()
    {
        SetInterpolatedPos(1.0f);
    }

    public void SetInterpolatedPos(float t)
    {
        foreach (Projectile projectile in mProjectiles)
        {
            if (projectile.mEffect != null)
            {
                projectile.mEffect.transform.position = projectile.mPrevPos + (projectile.mPos - projectile.mPrevPos) * t;
            }
        }
    }

    private void HandleCreateProjectileMessage(NetworkMessageBase message)
    {
        CreateProjectileMessage createMsg = (CreateProjectileMessage)message;

        Projectile projectile = new Projectile();
        projectile.mPos = createMsg.mPos;
        projectile.mPrevPos = createMsg.mPos;
        projectile.mVel = createMsg.mVel;
        projectile.mHoming = createMsg.mHoming;
        projectile.mGravity = createMsg.mGravity;
        projectile.mRadius = createMsg.mRadius;
        projectile.mTarget = createMsg.mTarget;
        projectile.mHitOffset = createMsg.mHitOffst;
        projectile.mEffectId = createMsg.mEffect;
        projectile.mHitEffectId = createMsg.mHitEffect;
        projectile.mEffect = PlayEffect(createMsg.mEffect, createMsg.mPos, null);
        mProjectiles.Add(projectile);
    }

    /// <summary>
    /// The spirit attack's shot deals the spirit damage of the blade that fired it, the other one.
    /// </summary>
    private void Hit(Projectile projectile, BeyBlade target)
    {
        PlayEffect(projectile.mHitEffectId, Vector3.zero, target.CenterInFrontEmitter.transform);

        if (projectile.mEffectId == EffectId.SpiritAttack)
        {
            BeyBlade attacker = BladeManager.Instance.GetOtherBlade(target);
            target.Attributes.TakeHit(attacker.Attributes.GetSpiritAttackDamage(target), true);
        }
    }

    private Effect PlayEffect(EffectId id, Vector3 position, Transform parent)
    {
        if (id == EffectId.None)
        {
            return null;
        }

        return EffectManager.Instance.PlayEffect(mEffects[(int)id], position, Quaternion.identity, parent, null);
    }

    private void Remove(int index)
    {
        if (mProjectiles[index].mEffect != null)
        {
            mProjectiles[index].mEffect.Kill();
        }
        mProjectiles.RemoveAt(index);
    }

    private static BeyBlade GetBlade(int id)
    {
        BeyBlade local = BladeManager.Instance.GetLocalBlade();
        if (local != null && local.Id == id)
        {
            return local;
        }

        BeyBlade remote = BladeManager.Instance.GetRemoteBlade();
        return remote != null && remote.Id == id ? remote : null;
    }
}

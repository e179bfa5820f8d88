using UnityEngine;

/// <summary>
/// Collides the two battle blades once a step. Blades closer than the sum of their radii are pushed
/// apart and bounce off each other by weight. A hit damages both: the blade that drove into the
/// other deals full damage and takes PartialDamage of what it would deal back; a glancing touch
/// deals IncidentalDamage to both. A head-on hit may instead lock the blades up
/// (BattleActionManager.TryLockUp).
/// </summary>
public class BladeCollider
{
    private const float k_Elasticity = 0.8f;
    private const float k_GlancingSpeed = 1.0f;
    private const float k_NominalImpactSpeed = 4.0f;
    private const float k_MinImpact = 0.25f;
    private const float k_MaxImpact = 1.5f;
    private const float k_HitCooldown = 0.2f;
    private const float k_BaseMass = 1.0f;
    private const float k_WeightMass = 0.5f;

    private static BladeCollider s_Instance;

    private float mHitCooldown;

    public static BladeCollider Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new BladeCollider();
            }

            return s_Instance;
        }
    }

    public void Initialize()
    {
        mHitCooldown = 0;
    }

    public void Update(float dTime)
    {
        if (mHitCooldown > 0)
        {
            mHitCooldown -= dTime;
        }

        BeyBlade a = BladeManager.Instance.GetLocalBlade();
        BeyBlade b = BladeManager.Instance.GetRemoteBlade();
        if (a == null || b == null
            || a.GetState() != BeyBlade.BeyBladeState.ACTIVE || b.GetState() != BeyBlade.BeyBladeState.ACTIVE)
        {
            return;
        }

        MoveComponent moveA = a.MoveComponent;
        MoveComponent moveB = b.MoveComponent;
        Vector3 delta = moveB.Position - moveA.Position;
        delta.y = 0;
        float distance = delta.magnitude;
        float minDistance = a.ModelComponent.Radius + b.ModelComponent.Radius;
        if (distance >= minDistance)
        {
            return;
        }

        // Blades on the same spot are parted along x.
        Vector3 normal = distance > 0.0001f ? delta / distance : new Vector3(1, 0, 0);
        float massA = GetMass(a);
        float massB = GetMass(b);
        float overlap = minDistance - distance;
        moveA.Position -= normal * overlap * massB / (massA + massB);
        moveB.Position += normal * overlap * massA / (massA + massB);

        Vector3 velocityA = moveA.Velocity;
        Vector3 velocityB = moveB.Velocity;
        float closingSpeed = Vector3.Dot(velocityA - velocityB, normal);
        if (closingSpeed <= 0)
        {
            return;
        }

        // A head-on hit may lock the blades up; the clash then decides it.
        if (BattleActionManager.Instance.TryLockUp(a, b, normal))
        {
            return;
        }

        float impulse = (1.0f + k_Elasticity) * closingSpeed / (1.0f / massA + 1.0f / massB);
        moveA.Velocity = velocityA - normal * impulse / massA;
        moveB.Velocity = velocityB + normal * impulse / massB;
        moveA.EndCharge();
        moveB.EndCharge();

        if (mHitCooldown > 0)
        {
            return;
        }
        mHitCooldown = k_HitCooldown;

        GameTuningValues tuning = GameTuningValues.Instance;
        if (closingSpeed < k_GlancingSpeed)
        {
            Hit(a, b, tuning.IncidentalDamage);
            Hit(b, a, tuning.IncidentalDamage);
            return;
        }

        float impact = Mathf.Clamp(closingSpeed / k_NominalImpactSpeed, k_MinImpact, k_MaxImpact);
        bool aStrikes = Vector3.Dot(velocityA, normal) >= Vector3.Dot(velocityB, -normal);
        BeyBlade striker = aStrikes ? a : b;
        BeyBlade struck = aStrikes ? b : a;
        Hit(striker, struck, impact);
        Hit(struck, striker, impact * tuning.PartialDamage);
    }

    private static void Hit(BeyBlade attacker, BeyBlade defender, float scale)
    {
        float damage = attacker.Attributes.GetHitDamage(defender) * scale;
        defender.Attributes.TakeHit(damage, false);
        attacker.Attributes.DealtHit(damage);
    }

    private static float GetMass(BeyBlade blade)
    {
        return k_BaseMass + k_WeightMass * Mathf.Max(0, blade.Stats.Weight);
    }
}

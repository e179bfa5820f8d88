using UnityEngine;

/// <summary>
/// A blade's battle meters, each from 0 to 1: hit points, spin, spirit, sling shock, ability charge
/// (from hits dealt on the layer side and from time on the driver side), and the spirit damage taken.
/// It also holds the damage rules, which come from GameTuningValues, the blade's stats and the
/// level difference between the two blades.
/// </summary>
public class Attributes
{
    private const float k_AbilityChargeTime = 20.0f;
    private const float k_SlingShockChargeTime = 12.0f;
    private const float k_AbilityDuration = 5.0f;
    private const float k_AbilityBoost = 0.25f;
    private const float k_SpiritBoost = 0.35f;
    private const float k_HitSpinLoss = 0.25f;
    private const float k_DealtSpiritCharge = 0.5f;
    private const float k_DealtLayerCharge = 2.0f;
    private const float k_StaminaBase = 1.0f;
    private const float k_BurstDefenseShare = 0.5f;

    private BeyBlade mBlade;
    private float mHitPoints;
    private float mSpin;
    private float mSpirit;
    private float mSlingShock;
    private float mLayerAbilityCharge;
    private float mDriverAbilityCharge;
    private Ability.AbilityType mAbilityType;
    private float mSpiritDamage;
    private float mAbilityTime;

    public Attributes(BeyBlade blade)
    {
        mBlade = blade;
        Reset();
    }

    public void Reset()
    {
        mHitPoints = 1.0f;
        mSpin = 1.0f;
        mSpirit = 0;
        mSlingShock = 0;
        mLayerAbilityCharge = 0;
        mDriverAbilityCharge = 0;
        mSpiritDamage = 0;
        mAbilityTime = 0;
    }

    public float GetHitPoints()
    {
        return mHitPoints;
    }

    public void SetHitPoints(float hitPoints)
    {
        mHitPoints = Mathf.Clamp01(hitPoints);
    }

    public float GetSpin()
    {
        return mSpin;
    }

    public void SetSpin(float spin)
    {
        mSpin = Mathf.Clamp01(spin);
    }

    public float GetSpirit()
    {
        return mSpirit;
    }

    public float GetSlingShock()
    {
        return mSlingShock;
    }

    public float GetAbilityCharge()
    {
        return (mLayerAbilityCharge + mDriverAbilityCharge) * 0.5f;
    }

    public float GetLayerAbilityCharge()
    {
        return mLayerAbilityCharge;
    }

    public float GetDriverAbilityCharge()
    {
        return mDriverAbilityCharge;
    }

    public float GetSpiritDamage()
    {
        return mSpiritDamage;
    }

    public bool IsAbilityActive()
    {
        return mAbilityTime > 0;
    }

    /// <summary>
    /// An ability orb adds a quarter of a charge to the layer's and the driver's ability.
    /// </summary>
    public void GiveAbilityBoost()
    {
        mLayerAbilityCharge = Mathf.Min(1.0f, mLayerAbilityCharge + k_AbilityBoost);
        mDriverAbilityCharge = Mathf.Min(1.0f, mDriverAbilityCharge + k_AbilityBoost);
    }

    public void GiveSpiritAbilityBoost()
    {
        mSpirit = Mathf.Min(1.0f, mSpirit + k_SpiritBoost);
    }

    /// <summary>
    /// Spends the layer's charge on the ability of the given type.
    /// </summary>
    public void ActivateLayerAbility(Ability.AbilityType type)
    {
        mLayerAbilityCharge = 0;
        StartAbility(type);
    }

    public void ActivateDriverAbility(Ability.AbilityType type)
    {
        mDriverAbilityCharge = 0;
        StartAbility(type);
    }

    private void StartAbility(Ability.AbilityType type)
    {
        mAbilityType = type;
        mAbilityTime = k_AbilityDuration;
    }

    public void ClearSpirit()
    {
        mSpirit = 0;
    }

    public void ClearSlingShock()
    {
        mSlingShock = 0;
    }

    /// <summary>
    /// Spin runs down at StaminaFactor per second over (1 + stamina). The
    /// driver meter fills with time, and so does the sling shock meter of a sling shock driver.
    /// </summary>
    public void Update(float dTime)
    {
        float stamina = k_StaminaBase + Mathf.Max(0, mBlade.Stats.Stamina);
        mSpin = Mathf.Max(0, mSpin - GameTuningValues.Instance.StaminaFactor / stamina * GetStaminaModifier() * dTime);

        mDriverAbilityCharge = Mathf.Min(1.0f, mDriverAbilityCharge + dTime / k_AbilityChargeTime);
        if (mBlade.Bottom.IsSlingShock)
        {
            mSlingShock = Mathf.Min(1.0f, mSlingShock + dTime / k_SlingShockChargeTime);
        }

        if (mAbilityTime > 0)
        {
            mAbilityTime -= dTime;
        }
    }

    /// <summary>
    /// The damage this blade's hit does to the defender: BaseDamage (varied by DamageVariance),
    /// scaled by attack against defence, the level difference and HitDamageMultiplier.
    /// </summary>
    public float GetHitDamage(BeyBlade defender)
    {
        GameTuningValues tuning = GameTuningValues.Instance;
        float damage = tuning.BaseDamage * (1.0f + Random.Range(-1.0f, 1.0f) * tuning.DamageVariance);
        return damage * GetAttackRatio(defender) * tuning.HitDamageMultiplier;
    }

    /// <summary>
    /// The damage of this blade's spirit attack on the defender: BaseSpiritDamage varied by
    /// SpiritDamageVariance, scaled the same way as a hit.
    /// </summary>
    public float GetSpiritAttackDamage(BeyBlade defender)
    {
        GameTuningValues tuning = GameTuningValues.Instance;
        float damage = tuning.BaseSpiritDamage + Random.Range(-1.0f, 1.0f) * tuning.SpiritDamageVariance;
        return Mathf.Max(0, damage) * GetAttackRatio(defender);
    }

    /// <summary>
    /// Takes a hit: hit points and spin drop. A hit of SpiritHitThreshold or more charges the
    /// spirit meter SpiritAttackMultiplier times faster. A spirit hit also counts as spirit damage.
    /// </summary>
    public void TakeHit(float damage, bool spiritHit)
    {
        if (mBlade.GetState() != BeyBlade.BeyBladeState.ACTIVE)
        {
            return;
        }

        GameTuningValues tuning = GameTuningValues.Instance;
        mHitPoints = Mathf.Max(0, mHitPoints - damage);
        mSpin = Mathf.Max(0, mSpin - damage * k_HitSpinLoss);
        if (spiritHit)
        {
            mSpiritDamage = Mathf.Min(1.0f, mSpiritDamage + damage);
        }
        else
        {
            float charge = damage >= tuning.SpiritHitThreshold ? damage * tuning.SpiritAttackMultiplier : damage;
            mSpirit = Mathf.Min(1.0f, mSpirit + charge);
        }
    }

    /// <summary>
    /// Dealing a hit charges the layer ability and a little spirit.
    /// </summary>
    public void DealtHit(float damage)
    {
        mLayerAbilityCharge = Mathf.Min(1.0f, mLayerAbilityCharge + damage * k_DealtLayerCharge);
        mSpirit = Mathf.Min(1.0f, mSpirit + damage * k_DealtSpiritCharge);
    }

    /// <summary>
    /// (BaseAttack + attack) over (BaseDefense + DefenseFactor * defence), where defence counts
    /// half the burst stat too, times the level difference modifier and the active abilities.
    /// </summary>
    private float GetAttackRatio(BeyBlade defender)
    {
        GameTuningValues tuning = GameTuningValues.Instance;
        BladeManager.BladeStats defenderStats = defender.Stats;
        float attack = tuning.BaseAttack + mBlade.Stats.Attack;
        float defense = tuning.BaseDefense + tuning.DefenseFactor * (defenderStats.Defense + defenderStats.Burst * k_BurstDefenseShare);
        float ratio = attack / defense;
        ratio *= PlayerSaveDataManager.GetLevelDifferenceDamageModifier(mBlade, defender);
        return ratio * GetAttackModifier() * defender.Attributes.GetDefenseModifier();
    }

    /// <summary>
    /// While an ability runs, one of the attack type hits harder, of the defence type takes less and
    /// of the stamina type spins down slower; one of the balanced type gives a little of each.
    /// </summary>
    private float GetAttackModifier()
    {
        if (!IsAbilityActive())
        {
            return 1.0f;
        }

        switch (mAbilityType)
        {
            case Ability.AbilityType.ATTACK:
                return 1.5f;
            case Ability.AbilityType.BALANCED:
                return 1.2f;
        }
        return 1.0f;
    }

    public float GetDefenseModifier()
    {
        if (!IsAbilityActive())
        {
            return 1.0f;
        }

        switch (mAbilityType)
        {
            case Ability.AbilityType.DEFEND:
                return 0.5f;
            case Ability.AbilityType.BALANCED:
                return 0.8f;
        }
        return 1.0f;
    }

    private float GetStaminaModifier()
    {
        if (!IsAbilityActive())
        {
            return 1.0f;
        }

        switch (mAbilityType)
        {
            case Ability.AbilityType.STAMINA:
                return 0.5f;
            case Ability.AbilityType.BALANCED:
                return 0.8f;
        }
        return 1.0f;
    }
}

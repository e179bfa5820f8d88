/*
 * Holds gameplay tuning numbers as public fields on a scene component, so values set in the Unity
 * Inspector override these defaults. The component is exposed through a static Instance.
 */
using UnityEngine;

public class GameTuningValues : MonoBehaviour
{
    static GameTuningValues s_Instance;
    public bool ForceLiveServer;
	public int SimulateRounds = 100;
	public int SimulateFPS = 30;
	
	public float BladeSpeedMultiplier = 6.00f;
    public float BladeSpeedMinimum = 1.00f;
	public float BladeSpinSpeedMultiplier = 1.75f;
	public float GameSpeedMultiplier = 1.00f;

    public float HitDamageMultiplier = 1.0f;

	public float SpiritHitThreshold = 0.15f;

	public float StaminaFactor = 0.04f;
	public float StaminaMaxTime = 6.00f;

	public float MinEncounterTime = 1.00f;
	public float EncounterVarianceTime = 5.00f;
	public float MaxChance = 0.40f;

	public float BaseDamage = 0.15f;
	public float BaseAttack = 0.30f;
	public float DamageVariance = 0.20f;

	public float BaseDefense = 0.30f;
	public float DefenseFactor = 0.60f;

	public float BaseSpiritDamage = 0.25f;
	public float SpiritDamageVariance = 0.15f;
	public float SpiritAttackMultiplier = 4.00f;

	public float PartialDamage = 0.25f;
	public float IncidentalDamage = 0.25f;

	public float ForcedAttackThreshold = 0.15f;

    public static GameTuningValues Instance
    {
        get { return s_Instance; }
    }

    void Start()
    {
        // Assigned in Start rather than on creation, so Instance stays null during other objects'
        // Awake and until this Start runs. If several of these components exist, the last one to
        // start is kept.
        s_Instance = this;
    }
}

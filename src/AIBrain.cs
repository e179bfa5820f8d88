using UnityEngine;

/// <summary>
/// Runs the decisions of a battle while a match is on. Every MinEncounterTime plus up to
/// EncounterVarianceTime seconds the blades meet: each heads for the other, and makes it a fast
/// attack run with a chance up to MaxChance that grows with its share of attack (always when the
/// other blade's hit points are under ForcedAttackThreshold); each such move goes out as a
/// StartAIScenarioMessage. Blades no player controls also use their abilities, spirit attack and
/// sling shock (through BattleActionManager, as the player's battle screen does) as soon as each is
/// charged: the opponent in a single player battle, and both blades in the title screen's demo and
/// in the battle simulator.
/// </summary>
public class AIBrain
{
    /// <summary>
    /// The scenarios of StartAIScenarioMessage: the blade heads for the other, or makes an attack
    /// run at it.
    /// </summary>
    private const int k_ScenarioApproach = 0;
    private const int k_ScenarioAttack = 1;

    private static AIBrain s_Instance;

    private bool mRunning;
    private bool mEndRound;
    private float mEncounterTime;

    public static AIBrain Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new AIBrain();
            }

            return s_Instance;
        }
    }

    public void Initialize()
    {
        mRunning = false;
        mEndRound = false;
        NetworkMessageManager.Instance.RegisterMessageHandler((int)NetworkMessageType.START_AI_SCENARIO, new StartAIScenarioMessage(), HandleStartAIScenarioMessage);
    }

    public void StartMatch()
    {
        mRunning = true;
        mEndRound = false;
        mEncounterTime = GetEncounterTime();
    }

    public void StopMatch()
    {
        mRunning = false;
        mEndRound = false;
    }

    /// <summary>
    /// The round is decided: the blade still spinning makes no more attack runs.
    /// </summary>
    public void PlayEndRoundScenario()
    {
        mEndRound = true;
    }

    public void Update(float dTime)
    {
        if (!mRunning || mEndRound)
        {
            return;
        }

        BeyBlade local = BladeManager.Instance.GetLocalBlade();
        BeyBlade remote = BladeManager.Instance.GetRemoteBlade();
        if (local == null || remote == null
            || local.GetState() != BeyBlade.BeyBladeState.ACTIVE || remote.GetState() != BeyBlade.BeyBladeState.ACTIVE)
        {
            return;
        }

        mEncounterTime -= dTime;
        if (mEncounterTime <= 0)
        {
            mEncounterTime = GetEncounterTime();
            Encounter(local, remote);
            Encounter(remote, local);
        }

        if (IsAIControlled(local))
        {
            UseCharges(local);
        }

        if (IsAIControlled(remote))
        {
            UseCharges(remote);
        }
    }

    private static float GetEncounterTime()
    {
        GameTuningValues tuning = GameTuningValues.Instance;
        return tuning.MinEncounterTime + Random.value * tuning.EncounterVarianceTime;
    }

    private static void Encounter(BeyBlade blade, BeyBlade other)
    {
        GameTuningValues tuning = GameTuningValues.Instance;
        BladeManager.BladeStats stats = blade.Stats;
        float total = Mathf.Max(0.0001f, stats.Attack + stats.Defense + stats.Stamina);
        float chance = tuning.MaxChance * Mathf.Clamp01(2.0f * stats.Attack / total);
        bool attack = other.Attributes.GetHitPoints() < tuning.ForcedAttackThreshold || Random.value < chance;
        NetworkMessageManager.Instance.SendMessage((int)NetworkMessageType.START_AI_SCENARIO,
            new StartAIScenarioMessage(blade.Id, other.Id, attack ? k_ScenarioAttack : k_ScenarioApproach), true);
    }

    private static void HandleStartAIScenarioMessage(NetworkMessageBase message)
    {
        StartAIScenarioMessage scenarioMsg = (StartAIScenarioMessage)message;
        BeyBlade blade = BladeManager.Instance.GetBladeById(scenarioMsg.mBlade0);
        BeyBlade other = BladeManager.Instance.GetBladeById(scenarioMsg.mBlade1);
        blade.MoveComponent.Charge(other, scenarioMsg.mScenario == k_ScenarioAttack ? MoveComponent.kChargeSpeedFactor : 1.0f);
    }

    /// <summary>
    /// The same actions the player's battle screen offers.
    /// </summary>
    private static void UseCharges(BeyBlade blade)
    {
        BattleActionManager.Instance.UseLayerAbility(blade);
        BattleActionManager.Instance.UseDriverAbility(blade);
        BattleActionManager.Instance.UseSpirit(blade);
        BattleActionManager.Instance.UseSlingShock(blade);
    }

    /// <summary>
    /// The player holds the local blade in a live battle; in multiplayer the other player holds
    /// the remote one.
    /// </summary>
    private static bool IsAIControlled(BeyBlade blade)
    {
        if (BattleSimulator.Instance.IsActive() || GameStateManager.Instance.GetCurrentState() is IntroState)
        {
            return true;
        }

        if (NetworkConnectionManager.Instance.IsMultiplayer())
        {
            return false;
        }

        return blade != BladeManager.Instance.GetLocalBlade();
    }
}

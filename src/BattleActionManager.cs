using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The actions a blade takes in a battle besides moving: its layer and driver abilities, its spirit
/// attack, its sling shock and the switches of its switch-strike parts, and the lock-up clash of
/// the two blades. The player's battle screen (BattleDialog) and the AI (AIBrain) ask for an action;
/// when the blade's meter is charged the request goes out as a network message, and every side
/// applies it in the message's handler. In a player's battle the spirit attack first shows the
/// attacker's spirit (Spirits/&lt;layer's SpiritThumb&gt;) while time runs slow, then fires its shot.
/// Two blades on runs at each other that meet head-on lock up, once a round: the tap contest
/// (Scenes/GrindScene, where a tap anywhere counts) decides it, and its winner gets a spirit charge
/// and drives the loser back.
/// </summary>
public class BattleActionManager
{
    private const float k_SpiritShowTime = 2.0f;
    private const float k_LockUpSpeed = 2.0f;
    private const float k_ClashKnockSpeed = 6.0f;

    private static BattleActionManager s_Instance;

    private GrindScene mGrindScene;
    /// <summary>
    /// Spirits shown whose attack has not been triggered yet.
    /// </summary>
    private List<Spirit> mSpirits = new List<Spirit>();
    /// <summary>
    /// The blade and round of the last lock-up: blades are made anew for each match.
    /// </summary>
    private BeyBlade mClashBlade;
    private int mClashRound;

    public static BattleActionManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new BattleActionManager();
            }

            return s_Instance;
        }
    }

    public void Initialize()
    {
        NetworkMessageManager.Instance.RegisterMessageHandler((int)NetworkMessageType.ACTIVATE_ABILITY, new ActivateAbilityMessage(), HandleActivateAbilityMessage);
        NetworkMessageManager.Instance.RegisterMessageHandler((int)NetworkMessageType.SLING_SHOCK, new SlingShockMessage(), HandleSlingShockMessage);
        NetworkMessageManager.Instance.RegisterMessageHandler((int)NetworkMessageType.SWITCH_BLADE, new SwitchBladeMessage(), HandleSwitchBladeMessage);
        NetworkMessageManager.Instance.RegisterMessageHandler((int)NetworkMessageType.CLASH_OVER, new ClashOverMessage(), HandleClashOverMessage);

        InputManager.Instance.AddEventHandler(InputManager.InputEventType.TAPPED, HandleTap);
    }

    /// <summary>
    /// The spirit attack, once the spirit meter is full. False when it is not.
    /// </summary>
    public bool UseSpirit(BeyBlade blade)
    {
        if (!CanAct(blade) || blade.Attributes.GetSpirit() < 1.0f)
        {
            return false;
        }

        NetworkMessageManager.Instance.SendMessage((int)NetworkMessageType.ACTIVATE_ABILITY,
            new ActivateAbilityMessage(blade.Id, (int)ActivateAbilityMessage.ABILITYTYPE.SPIRIT, 0), true);
        return true;
    }

    /// <summary>
    /// The layer's ability, once its charge (from hits dealt) is full: the ability of the blade's
    /// type, and a switch-strike layer turns to its next switch.
    /// </summary>
    public bool UseLayerAbility(BeyBlade blade)
    {
        if (!CanAct(blade) || blade.Attributes.GetLayerAbilityCharge() < 1.0f)
        {
            return false;
        }

        NetworkMessageManager.Instance.SendMessage((int)NetworkMessageType.ACTIVATE_ABILITY,
            new ActivateAbilityMessage(blade.Id, (int)ActivateAbilityMessage.ABILITYTYPE.SSTLAYERABILITY, (int)blade.GetBladeType()), true);
        if (IsSwitchStrike(blade.Top))
        {
            SendSwitches(blade, NextSwitch(blade.Top, blade.TopSwitch), blade.MiddleSwitch, blade.BottomSwitch);
        }
        return true;
    }

    /// <summary>
    /// The driver's ability, once its charge (from time) is full: the ability of the blade's type,
    /// and a switch-strike driver turns to its next switch.
    /// </summary>
    public bool UseDriverAbility(BeyBlade blade)
    {
        if (!CanAct(blade) || blade.Attributes.GetDriverAbilityCharge() < 1.0f)
        {
            return false;
        }

        bool switchStrike = IsSwitchStrike(blade.Bottom);
        ActivateAbilityMessage.ABILITYTYPE type = switchStrike ? ActivateAbilityMessage.ABILITYTYPE.SSTDRIVERABILITY : ActivateAbilityMessage.ABILITYTYPE.DRIVERABILITY;
        NetworkMessageManager.Instance.SendMessage((int)NetworkMessageType.ACTIVATE_ABILITY,
            new ActivateAbilityMessage(blade.Id, (int)type, (int)blade.GetBladeType()), true);
        if (switchStrike)
        {
            SendSwitches(blade, blade.TopSwitch, blade.MiddleSwitch, NextSwitch(blade.Bottom, blade.BottomSwitch));
        }
        return true;
    }

    /// <summary>
    /// The sling shock of a sling shock driver, once its meter is full.
    /// </summary>
    public bool UseSlingShock(BeyBlade blade)
    {
        if (!CanAct(blade) || !blade.Bottom.IsSlingShock || blade.Attributes.GetSlingShock() < 1.0f)
        {
            return false;
        }

        NetworkMessageManager.Instance.SendMessage((int)NetworkMessageType.SLING_SHOCK, new SlingShockMessage(blade.Id), true);
        return true;
    }

    /// <summary>
    /// Called by BladeCollider when the blades meet: two blades running at each other (Charge) that
    /// meet head-on in a player's battle lock up, once a round. True when the clash starts; the hit
    /// is then left to the clash.
    /// </summary>
    public bool TryLockUp(BeyBlade a, BeyBlade b, Vector3 normal)
    {
        if (mGrindScene != null || (mClashBlade == a && mClashRound == MatchManager.Instance.GetCurrentRound())
            || BattleSimulator.Instance.IsActive() || !(GameStateManager.Instance.GetCurrentState() is BattleState)
            || !a.MoveComponent.IsCharging || !b.MoveComponent.IsCharging
            || Vector3.Dot(a.MoveComponent.Velocity, normal) < k_LockUpSpeed
            || Vector3.Dot(b.MoveComponent.Velocity, -normal) < k_LockUpSpeed)
        {
            return false;
        }

        mClashBlade = a;
        mClashRound = MatchManager.Instance.GetCurrentRound();
        GameObject scene = Object.Instantiate(Resources.Load<GameObject>("Scenes/GrindScene"));
        mGrindScene = scene.GetComponent<GrindScene>();
        mGrindScene.LoadCurrentBlades();
        return true;
    }

    /// <summary>
    /// Ends what is under way once the round is decided or the battle is left: a running clash (with
    /// no winner), spirits not yet attacking (with no shot) and the shots in flight.
    /// </summary>
    public void Clear()
    {
        if (mGrindScene != null)
        {
            // Stopped at once, as the blades it reads may be gone before the end of the frame.
            mGrindScene.gameObject.SetActive(false);
            mGrindScene.Kill();
            mGrindScene = null;
        }

        foreach (Spirit spirit in mSpirits)
        {
            spirit.TriggerAttack();
        }
        mSpirits.Clear();
        ProjectileManager.Instance.Clear();
    }

    /// <summary>
    /// While the blades are locked up, a tap anywhere counts in the contest.
    /// </summary>
    private void HandleTap(Vector2 position)
    {
        if (mGrindScene != null)
        {
            mGrindScene.HandleTap();
        }
    }

    private void HandleActivateAbilityMessage(NetworkMessageBase message)
    {
        ActivateAbilityMessage abilityMsg = (ActivateAbilityMessage)message;
        BeyBlade blade = BladeManager.Instance.GetBladeById(abilityMsg.mBladeId);
        switch ((ActivateAbilityMessage.ABILITYTYPE)abilityMsg.mAbilityType)
        {
            case ActivateAbilityMessage.ABILITYTYPE.SPIRIT:
                blade.Attributes.ClearSpirit();
                StartSpiritAttack(blade);
                break;
            case ActivateAbilityMessage.ABILITYTYPE.SSTLAYERABILITY:
                blade.Attributes.ActivateLayerAbility((Ability.AbilityType)abilityMsg.mDriverType);
                break;
            case ActivateAbilityMessage.ABILITYTYPE.DRIVERABILITY:
            case ActivateAbilityMessage.ABILITYTYPE.SSTDRIVERABILITY:
                blade.Attributes.ActivateDriverAbility((Ability.AbilityType)abilityMsg.mDriverType);
                break;
        }
    }

    private void HandleSlingShockMessage(NetworkMessageBase message)
    {
        SlingShockMessage slingMsg = (SlingShockMessage)message;
        BeyBlade blade = BladeManager.Instance.GetBladeById(slingMsg.mPlayerId);
        blade.Attributes.ClearSlingShock();
        blade.MoveComponent.Charge(BladeManager.Instance.GetOtherBlade(blade), MoveComponent.kSlingShockSpeedFactor);
    }

    private void HandleSwitchBladeMessage(NetworkMessageBase message)
    {
        SwitchBladeMessage switchMsg = (SwitchBladeMessage)message;
        BladeManager.Instance.GetBladeById(switchMsg.mBladeId).SetSwitches(switchMsg.mTopSwitch, switchMsg.mMiddleSwitch, switchMsg.mBottomSwitch);
    }

    /// <summary>
    /// Handled once: the clash is over when its scene is gone. The winner's own side (or, with no
    /// other player, this one) gives it the spirit charge.
    /// </summary>
    private void HandleClashOverMessage(NetworkMessageBase message)
    {
        if (mGrindScene == null)
        {
            return;
        }

        mGrindScene.Kill();
        mGrindScene = null;

        ClashOverMessage clashMsg = (ClashOverMessage)message;
        BeyBlade winner = BladeManager.Instance.GetBladeById(clashMsg.mPlayerId);
        BeyBlade loser = BladeManager.Instance.GetOtherBlade(winner);
        if (!NetworkConnectionManager.Instance.IsMultiplayer() || winner == BladeManager.Instance.GetLocalBlade())
        {
            winner.Attributes.GiveSpiritAbilityBoost();
        }

        Vector3 away = loser.MoveComponent.Position - winner.MoveComponent.Position;
        away.y = 0;
        away = away.sqrMagnitude > 0.0001f ? away.normalized : Vector3.forward;
        winner.MoveComponent.EndCharge();
        loser.MoveComponent.EndCharge();
        loser.MoveComponent.Velocity = away * k_ClashKnockSpeed;
        winner.MoveComponent.Velocity = -away * k_ClashKnockSpeed * 0.5f;
    }

    /// <summary>
    /// In a player's battle the spirit is shown first and the shot leaves when it attacks; otherwise
    /// (the title's demo, the simulator) the shot leaves at once.
    /// </summary>
    private void StartSpiritAttack(BeyBlade attacker)
    {
        if (BattleSimulator.Instance.IsActive() || !(GameStateManager.Instance.GetCurrentState() is BattleState))
        {
            FireSpirit(attacker);
            return;
        }

        Spirit prefab = Resources.Load<GameObject>("Spirits/" + attacker.Top.SpiritThumb).GetComponent<Spirit>();
        Spirit spirit = (Spirit)EffectManager.Instance.PlayEffect(prefab, Vector3.zero, Quaternion.identity, UIManager.Instance.UICamera.transform, null);
        spirit.IsLocal = attacker == BladeManager.Instance.GetLocalBlade();
        // The opponent's spirit comes in from the other side.
        spirit.SwitchSide = !spirit.IsLocal;
        mSpirits.Add(spirit);
        spirit.StartCoroutine(SpiritAttack(spirit, attacker));
    }

    private IEnumerator SpiritAttack(Spirit spirit, BeyBlade attacker)
    {
        yield return new WaitForSeconds(k_SpiritShowTime);
        if (mSpirits.Remove(spirit))
        {
            spirit.TriggerAttack();
            FireSpirit(attacker);
        }
    }

    /// <summary>
    /// The shot leaves from above the attacker toward the other blade, while both are in play (a
    /// lock-up only holds it). Only the side that owns the attacker sends it.
    /// </summary>
    private void FireSpirit(BeyBlade attacker)
    {
        BeyBlade target = BladeManager.Instance.GetOtherBlade(attacker);
        if (attacker.GetState() != BeyBlade.BeyBladeState.ACTIVE || target == null || target.GetState() != BeyBlade.BeyBladeState.ACTIVE
            || !OwnsBlade(attacker))
        {
            return;
        }

        Vector3 from = attacker.MoveComponent.Position + Vector3.up * attacker.ModelComponent.Height;
        Vector3 toTarget = target.MoveComponent.Position - from;
        ProjectileManager.Instance.CreateProjectile(from, toTarget.normalized * ProjectileManager.kSpiritSpeed, 1.0f, 0.0f,
            ProjectileManager.kSpiritRadius, target.Id, ProjectileManager.EffectId.SpiritAttack, ProjectileManager.EffectId.SpiritHit, Vector3.zero);
    }

    private void SendSwitches(BeyBlade blade, int top, int middle, int bottom)
    {
        NetworkMessageManager.Instance.SendMessage((int)NetworkMessageType.SWITCH_BLADE, new SwitchBladeMessage(blade.Id, top, middle, bottom), true);
    }

    /// <summary>
    /// Both blades must be in play, and not locked up.
    /// </summary>
    private bool CanAct(BeyBlade blade)
    {
        BeyBlade other = BladeManager.Instance.GetOtherBlade(blade);
        return mGrindScene == null && blade.GetState() == BeyBlade.BeyBladeState.ACTIVE && other != null && other.GetState() == BeyBlade.BeyBladeState.ACTIVE;
    }

    /// <summary>
    /// With another player, each side sends for its own blade; alone, this side sends for both.
    /// </summary>
    private static bool OwnsBlade(BeyBlade blade)
    {
        return !NetworkConnectionManager.Instance.IsMultiplayer() || blade == BladeManager.Instance.GetLocalBlade();
    }

    private static bool IsSwitchStrike(BladePart part)
    {
        return part.GetComponents<BladePartSwitch>().Length > 1;
    }

    private static int NextSwitch(BladePart part, int current)
    {
        return (current + 1) % part.GetComponents<BladePartSwitch>().Length;
    }
}

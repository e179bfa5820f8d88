using System;
using System.Linq;
using System.Reflection;
using LocalyticsUnity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// What a player does during a battle: tapping orbs, and the battle screen's spirit attack,
/// abilities, sling shock and quit; the lock-up clash, the spirit shot, and the AI using the same
/// actions. Then the rules they rest on: charge thresholds, orb collection, clash outcome, shot hits.
/// </summary>
[Collection("game")]
public class ActionTests
{
    readonly StartedGame mGame;

    public ActionTests(StartedGame game)
    {
        mGame = game;
    }

    [Fact]
    public void TappedOrbsChargeThePlayersBlade()
    {
        int errors = EngineHost.ErrorCount;
        StartTraining();
        BeyBlade player = BladeManager.Instance.GetLocalBlade();
        // The overview camera, so that the whole arena is in view.
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.FLYBY, ArenaManager.Instance.ArenaRoot.transform, null, 0, new Vector3(0, 22, 12), new Vector3(0, 22, 12));
        BaseAchievement basicOrbs = Achievement(AchievementManager.AchievementType.CollectBasicOrbs);
        BaseAchievement spiritOrbs = Achievement(AchievementManager.AchievementType.CollectAvatarAttackOrbs);
        int basicCount = basicOrbs.Count, spiritCount = spiritOrbs.Count;
        float spirit = player.Attributes.GetSpirit(), layer = player.Attributes.GetLayerAbilityCharge();

        // The two kinds of orb, made as the battle's spawning makes them.
        Vector3 abilityOrb = OrbSpot(-2), spiritOrb = OrbSpot(2);
        PowerUpManager.Instance.CreatePowerUp(abilityOrb, Vector3.zero, PowerUpManager.PowerUpType.AbilityStamina, 9001);
        PowerUpManager.Instance.CreatePowerUp(spiritOrb, Vector3.zero, PowerUpManager.PowerUpType.SpiritCharge, 9002);
        mGame.Frames(0.5f);
        Tap(abilityOrb);
        mGame.Frames(0.7f);
        Assert.Equal(basicCount, basicOrbs.Count);

        Tap(abilityOrb);
        Tap(spiritOrb);
        Tap(spiritOrb);
        mGame.Frames(1f);
        Assert.Equal(basicCount + 1, basicOrbs.Count);
        Assert.Equal(spiritCount + 1, spiritOrbs.Count);
        Assert.True(player.Attributes.GetSpirit() >= Math.Min(1f, spirit + 0.35f) - 0.001f);
        Assert.True(player.Attributes.GetLayerAbilityCharge() >= Math.Min(1f, layer + 0.25f) - 0.001f);
        Leave(errors);
    }

    [Fact]
    public void SpiritAttackShowsTheSpiritThenItsShotHits()
    {
        int errors = EngineHost.ErrorCount;
        BattleDialog screen = StartTraining();
        BeyBlade player = BladeManager.Instance.GetLocalBlade(), opponent = BladeManager.Instance.GetRemoteBlade();
        player.Attributes.ClearSpirit();
        mGame.Frames(GameScene.FrameTime);
        Assert.False(screen.spiritButton.enabled);
        FillSpirit(player);
        mGame.Frames(0.05f);
        Assert.True(screen.spiritButton.enabled);
        Assert.Equal(1f, screen.spiritButton.GetComponent<Image>().fillAmount);

        int uses = Uses("spiritUses");
        float hitPoints = opponent.Attributes.GetHitPoints();
        screen.spiritButton.OnPointerClick(null);
        Assert.Equal(0f, player.Attributes.GetSpirit());
        Assert.Equal(uses + 1, Uses("spiritUses"));
        Transform spirit = UIManager.Instance.UICamera.GetComponentInChildren<Spirit>().transform;
        float low = spirit.localPosition.y;
        mGame.Frames(1.5f);
        // The spirit shows while time runs slow, its bar eased in.
        Assert.True(TimingManager.Instance.GetMultiplier() < 0.1f);
        Assert.True(spirit.localPosition.y > low);
        Assert.Equal(0f, opponent.Attributes.GetSpiritDamage());

        mGame.Frames(3f);
        Assert.True(TimingManager.Instance.GetMultiplier() > 0.9f);
        Assert.True(opponent.Attributes.GetSpiritDamage() > 0);
        Assert.True(hitPoints - opponent.Attributes.GetHitPoints() >= opponent.Attributes.GetSpiritDamage() - 0.001f);
        Leave(errors);
    }

    [Fact]
    public void AbilitiesAndSlingShockActFromTheBattleScreen()
    {
        int errors = EngineHost.ErrorCount;
        BattleDialog screen = StartTraining();
        BeyBlade player = BladeManager.Instance.GetLocalBlade();
        // Four ability orbs fill the layer's and the driver's ability.
        for (int i = 0; i < 4; i++)
        {
            player.Attributes.GiveAbilityBoost();
        }
        mGame.Frames(0.05f);
        Assert.True(screen.layerAbilityButton.enabled);
        Assert.True(screen.driverAbilityButton.enabled);

        int uses = Uses("abilityUses");
        float defense = player.Stats.Defense;
        screen.layerAbilityButton.OnPointerClick(null);
        Assert.Equal(0f, player.Attributes.GetLayerAbilityCharge());
        Assert.True(player.Attributes.IsAbilityActive());
        // The switch-strike layer turns from its attack switch to its defence switch.
        Assert.Equal(1, player.TopSwitch);
        Assert.True(player.Stats.Defense > defense);
        screen.driverAbilityButton.OnPointerClick(null);
        Assert.Equal(0f, player.Attributes.GetDriverAbilityCharge());
        Assert.Equal(uses + 2, Uses("abilityUses"));

        // The sling shock meter of the player's sling shock driver fills in 12 s of battle.
        mGame.Frames(12.2f);
        Assert.True(screen.slingShockButton.enabled);
        int slingShocks = Uses("slingShockUses");
        int events = Localytics.Events.Count(e => e.Name == "SlingShockTrigger");
        screen.slingShockButton.OnPointerClick(null);
        Assert.Equal(0f, player.Attributes.GetSlingShock());
        Assert.True(player.MoveComponent.IsCharging);
        Assert.Equal(slingShocks + 1, Uses("slingShockUses"));
        Assert.Equal(events + 1, Localytics.Events.Count(e => e.Name == "SlingShockTrigger"));
        Leave(errors);
    }

    [Fact]
    public void LockUpIsWonByTappingFasterThanTheOpponent()
    {
        int errors = EngineHost.ErrorCount;
        StartTraining();
        BeyBlade player = BladeManager.Instance.GetLocalBlade(), opponent = BladeManager.Instance.GetRemoteBlade();
        LockUp(player, opponent);
        float spirit = player.Attributes.GetSpirit(), opponentSpirit = opponent.Attributes.GetSpirit();

        // Ten taps a second for the five seconds of the contest; the opponent counts five.
        for (int i = 0; i < 52; i++)
        {
            InputManager.Instance.RaiseEvent(InputManager.InputEventType.TAPPED, new Vector2(0, 0));
            mGame.Frames(0.1f);
        }
        Assert.True(player.Attributes.GetSpirit() >= Math.Min(1f, spirit + 0.35f) - 0.001f);
        Assert.Equal(opponentSpirit, opponent.Attributes.GetSpirit());
        mGame.Frames(1.5f);
        Assert.Equal(1f, TimingManager.Instance.GetMultiplier());
        Leave(errors);
    }

    [Fact]
    public void TheAIUsesTheSameActionsForItsBlade()
    {
        int errors = EngineHost.ErrorCount;
        StartTraining(true);
        BeyBlade player = BladeManager.Instance.GetLocalBlade(), opponent = BladeManager.Instance.GetRemoteBlade();
        int spiritUses = Uses("spiritUses"), abilityUses = Uses("abilityUses");
        FillSpirit(opponent);
        for (int i = 0; i < 4; i++)
        {
            opponent.Attributes.GiveAbilityBoost();
        }
        mGame.Frames(0.05f);
        Assert.True(opponent.Attributes.IsAbilityActive());
        Assert.True(opponent.Attributes.GetDriverAbilityCharge() < 0.1f);
        mGame.Frames(1f);
        // Its spirit shows.
        Assert.True(TimingManager.Instance.GetMultiplier() < 0.5f);
        // Only the player's own uses are counted.
        Assert.Equal(spiritUses, Uses("spiritUses"));
        Assert.Equal(abilityUses, Uses("abilityUses"));

        // Its spirit's shot reaches the player, and its encounters run it at the player's blade. The
        // next encounter can come up to 6 s of game time later, slowed by the spirit attack.
        bool ran = false;
        for (int i = 0; i < 60 * 20 && (player.Attributes.GetSpiritDamage() == 0 || !ran); i++)
        {
            mGame.Frames(GameScene.FrameTime);
            ran |= opponent.MoveComponent.IsCharging;
        }
        Assert.True(player.Attributes.GetSpiritDamage() > 0);
        Assert.True(ran);
        Leave(errors);
    }

    [Fact]
    public void QuittingAMatchRecordsItAsForfeited()
    {
        int errors = EngineHost.ErrorCount;
        if (mGame.State != BaseState.StateType.INTRO)
        {
            mGame.GoTo(BaseState.StateType.INTRO);
        }
        if (PlayerSaveDataManager.Instance.CurrentBlade < 0)
        {
            PlayerSaveDataManager.Instance.CurrentBlade = 0;
        }
        PlayerSaveDataManager.BladeSlot slot = PlayerSaveDataManager.Instance.GetBladeSlot(PlayerSaveDataManager.Instance.CurrentBlade);
        int losses = slot.mLosses;
        ((IntroState)GameStateManager.Instance.GetCurrentState()).InstantBattle();
        for (int i = 0; i < 60 * 10 && mGame.State != BaseState.StateType.BATTLE; i++)
        {
            mGame.Frames(GameScene.FrameTime);
        }
        Assert.Equal(BaseState.StateType.BATTLE, mGame.State);

        BattleDialog screen = (BattleDialog)DialogManager.Instance.GetDialog("BattleDialog");
        screen.quitButton.OnPointerClick(null);
        mGame.Frames(1f);
        Assert.Equal(BaseState.StateType.INTRO, mGame.State);
        Assert.Null(DialogManager.Instance.GetDialog("BattleDialog"));
        Assert.Equal(losses + 1, slot.mLosses);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void ActionsWaitForFullMeters()
    {
        int errors = EngineHost.ErrorCount;
        StartTraining();
        BeyBlade player = BladeManager.Instance.GetLocalBlade(), opponent = BladeManager.Instance.GetRemoteBlade();
        player.Attributes.ClearSpirit();
        player.Attributes.GiveSpiritAbilityBoost();
        player.Attributes.GiveSpiritAbilityBoost();
        // The driver's charge comes from time only; three orbs leave it short of full.
        for (int i = 0; i < 3; i++)
        {
            player.Attributes.GiveAbilityBoost();
        }
        Assert.False(BattleActionManager.Instance.UseSpirit(player));
        Assert.False(BattleActionManager.Instance.UseDriverAbility(player));
        Assert.False(player.Attributes.IsAbilityActive());
        player.Attributes.GiveAbilityBoost();
        Assert.True(BattleActionManager.Instance.UseDriverAbility(player));
        Assert.True(player.Attributes.IsAbilityActive());

        // Only a sling shock driver charges a sling shock.
        mGame.Frames(1f);
        Assert.True(player.Attributes.GetSlingShock() > 0);
        Assert.Equal(0f, opponent.Attributes.GetSlingShock());
        Leave(errors);
    }

    [Fact]
    public void UntappedLockUpGoesToTheOpponent()
    {
        int errors = EngineHost.ErrorCount;
        StartTraining();
        BeyBlade player = BladeManager.Instance.GetLocalBlade(), opponent = BladeManager.Instance.GetRemoteBlade();
        LockUp(player, opponent);
        // Time stands still during the contest.
        float spirit = player.Attributes.GetSpirit(), opponentSpirit = opponent.Attributes.GetSpirit();
        float hitPoints = player.Attributes.GetHitPoints();
        mGame.Frames(4.5f);
        Assert.Equal(0f, TimingManager.Instance.GetMultiplier());
        Assert.Equal(hitPoints, player.Attributes.GetHitPoints());

        mGame.Frames(0.7f);
        // Won once: one spirit charge.
        Assert.Equal(Math.Min(1f, opponentSpirit + 0.35f), opponent.Attributes.GetSpirit(), 3);
        Assert.Equal(spirit, player.Attributes.GetSpirit());
        Leave(errors);
    }

    [Fact]
    public void ShotsHitOnlyTheirTarget()
    {
        int errors = EngineHost.ErrorCount;
        StartTraining();
        BeyBlade player = BladeManager.Instance.GetLocalBlade(), opponent = BladeManager.Instance.GetRemoteBlade();
        // A spirit shot from the arena's centre, first heading away from the opponent: it homes in.
        Vector3 away = -opponent.MoveComponent.Position;
        away.y = 0;
        ProjectileManager.Instance.CreateProjectile(new Vector3(0, 2, 0), away.normalized * ProjectileManager.kSpiritSpeed, 1, 0,
            ProjectileManager.kSpiritRadius, opponent.Id, ProjectileManager.EffectId.SpiritAttack, ProjectileManager.EffectId.SpiritHit, Vector3.zero);
        mGame.Frames(1.5f);
        // BaseSpiritDamage, varied by SpiritDamageVariance, scaled by attack against defence.
        Assert.True(opponent.Attributes.GetSpiritDamage() > 0);
        Assert.Equal(0f, player.Attributes.GetSpiritDamage());
        Leave(errors);
    }

    /// <summary>
    /// A training battle, as the training screen's button starts it: the player's Valkyrie Wing
    /// Accel (a sling shock driver) against the stamina type's blade. Unless the AI is kept, it is
    /// stopped so that only the test acts.
    /// </summary>
    BattleDialog StartTraining(bool keepAI = false)
    {
        mGame.GoTo(BaseState.StateType.TRAINING, 0);
        BattleMenuModel.Instance.PlayerBladeDescription = new BladeDescription(
            new BladePartId("Valkyrie", 0, BladeManager.BladePartType.TOP),
            new BladePartId("Wing", 0, BladeManager.BladePartType.MIDDLE),
            new BladePartId("Accel", 0, BladeManager.BladePartType.BOTTOM), 1, 1, 1);
        TrainingState.CurrentType = Ability.AbilityType.STAMINA;
        ((TrainingState)GameStateManager.Instance.GetCurrentState()).BeginBattle();
        if (!keepAI)
        {
            AIBrain.Instance.StopMatch();
        }
        mGame.Frames(0.35f);
        Assert.Equal(BaseState.StateType.BATTLE, mGame.State);
        return (BattleDialog)DialogManager.Instance.GetDialog("BattleDialog");
    }

    /// <summary>
    /// Back to the title through the screen's own way out, with no error logged on the way.
    /// </summary>
    void Leave(int errors)
    {
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.INTRO, -1);
        mGame.Frames(1f);
        Assert.Equal(BaseState.StateType.INTRO, mGame.State);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    /// <summary>
    /// Three spirit orbs' worth.
    /// </summary>
    static void FillSpirit(BeyBlade blade)
    {
        for (int i = 0; i < 3; i++)
        {
            blade.Attributes.GiveSpiritAbilityBoost();
        }
    }

    /// <summary>
    /// The AI's attack scenario for both blades, so they run at each other and lock up.
    /// </summary>
    void LockUp(BeyBlade player, BeyBlade opponent)
    {
        NetworkMessageManager.Instance.SendMessage((int)NetworkMessageType.START_AI_SCENARIO, new StartAIScenarioMessage(player.Id, opponent.Id, 1), true);
        NetworkMessageManager.Instance.SendMessage((int)NetworkMessageType.START_AI_SCENARIO, new StartAIScenarioMessage(opponent.Id, player.Id, 1), true);
        for (int i = 0; i < 60 * 3 && TimingManager.Instance.GetMultiplier() > 0; i++)
        {
            mGame.Frames(GameScene.FrameTime);
        }
        Assert.Equal(0f, TimingManager.Instance.GetMultiplier());
    }

    static BaseAchievement Achievement(AchievementManager.AchievementType type)
    {
        return AchievementManager.Instance.Achievements.First(a => a.Type == type);
    }

    /// <summary>
    /// A point just above the arena floor, off its centre.
    /// </summary>
    static Vector3 OrbSpot(float x)
    {
        Vector3 spot = new Vector3(x, 0, -1);
        spot.y = ArenaManager.Instance.GetGroundYValueAtLocation(spot) + 0.15f;
        return spot;
    }

    /// <summary>
    /// A tap on the screen point where the main camera (the battle view) shows the world point,
    /// raised the way InputManager's poll raises a touch.
    /// </summary>
    static void Tap(Vector3 world)
    {
        Transform view = Camera.main.transform;
        Quaternion rotation = view.rotation;
        Vector3 local = new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w) * (world - view.position);
        Assert.True(local.z > 0);
        // The engine's default field of view, 60 degrees high.
        float tan = (float)Math.Tan(Math.PI / 6);
        float aspect = (float)Screen.width / Screen.height;
        Vector2 point = new Vector2((local.x / (local.z * tan * aspect) + 1) * 0.5f * Screen.width,
            (local.y / (local.z * tan) + 1) * 0.5f * Screen.height);
        InputManager.Instance.RaiseEvent(InputManager.InputEventType.TAPPED, point);
    }

    /// <summary>
    /// MatchManager's usage counters have no getter: the game reports them only in a finished
    /// match's analytics event.
    /// </summary>
    static int Uses(string counter)
    {
        return (int)typeof(MatchManager).GetField(counter, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MatchManager.Instance);
    }
}

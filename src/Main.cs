/*
 * Starts the game's singleton managers in a fixed order, applies the saved audio and notification
 * settings, repairs saved arena and blade data, and then drives the per-frame updates. Gameplay
 * managers advance in fixed-size steps taken from accumulated unscaled time, after which positions
 * are interpolated for rendering. UI, dialogs, popups and effects run once per frame outside that
 * loop. While the battle simulator is active, it replaces the fixed-step loop.
 */
using UnityEngine;
using System.Collections.Generic;

public class Main : MonoBehaviour {

	public static Main Instance { get; private set; }
    private float mFixedUpdateTime;
    private bool mPaused;

    // Use this for initialization
    void Start()
    {
		// Instance is set before any manager initialises, so code that runs during start-up can
		// reach this component.
		Instance = this;

        PlatformCore.InitializeCore();
        Utility.Initialize();

        TimingManager.Instance.Initialize();
        NotificationManager.Instance.Initialize();
		CameraManager.Instance.Initialize();
        UIManager.Instance.Initialize();
        GameStateManager.Instance.Initialize();
        ArenaManager.Instance.Initialize();
        BladeManager.Instance.Initialize();
        ProjectileManager.Instance.Initialize();
        PowerUpManager.Instance.Initialize();
		PopupManager.Instance.Initialize();
        TrailManager.Instance.Initialize();
        BladeCollider.Instance.Initialize();
        BuffManager.Instance.Initialize();
        AIBrain.Instance.Initialize();
        BattleActionManager.Instance.Initialize();
        LauncherManager.Instance.Initialize();
		AccessoryManager.Instance.Initialize();
        PlayerSaveDataManager.Instance.Initialize();
        // Save data is loaded before analytics starts because analytics is initialised with the
        // saved user name; the audio settings below also read from it.
        PlayerSaveDataManager.Instance.LoadPlayerData();
        AnalyticsManager.Instance.Initialize(PlayerSaveDataManager.Instance.UserName);
        NetworkConnectionManager.Instance.Initialize();

        GameStateManager.Instance.SwitchToState(BaseState.StateType.INTRO, 0);

		// Music mute and volume follow the saved music setting; effect, pitch-effect, UI and
		// ambient audio follow the saved SFX setting.
		MusicManager.Instance.Mute = !PlayerSaveDataManager.Instance.MusicEnabled;

		if (MusicManager.Instance.Mute)
		{
			AudioManager.Instance.SetVolume(AudioCue.CueType.Music, 0f);
		}
		else
		{
			AudioManager.Instance.SetVolume(AudioCue.CueType.Music, 1f);
		}

		if (PlayerSaveDataManager.Instance.SFXEnabled)
		{
			AmbientAudioManager.Instance.Mute = false;
			AudioManager.Instance.SetVolume(AudioCue.CueType.Effect, 1f);
			AudioManager.Instance.SetVolume(AudioCue.CueType.PitchEffect, 1f);
			AudioManager.Instance.SetVolume(AudioCue.CueType.UI, 1f);
		}
		else
		{
			AmbientAudioManager.Instance.Mute = true;
			AudioManager.Instance.SetVolume(AudioCue.CueType.Effect, 0f);
			AudioManager.Instance.SetVolume(AudioCue.CueType.PitchEffect, 0f);
			AudioManager.Instance.SetVolume(AudioCue.CueType.UI, 0f);
		}

		// On every launch the saved push-notification flag is overwritten with
		// NotificationManager's current state.
		if (NotificationManager.Instance.NotificationsEnabled)
		{
			PlayerSaveDataManager.Instance.PushNotificationsEnabled = true;
		}
		else
		{
			PlayerSaveDataManager.Instance.PushNotificationsEnabled = false;
		}

		Translator.Instance.SetLanguage(Application.systemLanguage);

		AchievementManager.Instance.Initialize();

		BeymasterManager.Instance.Initialize();

		PlayerProfileModel.Instance.Initialize();

		WBBATournamentManager.Instance.Initialize();

		PromoContestManager.Instance.Initialize();

		Application.targetFrameRate = 60;

		// The dirty flag returned here is ignored.
		CleanPlayerData();
	}

	/// <summary>
	/// Returns true when any blade slot referenced a configuration Id that was unknown or belonged
	/// to another layer. Arenas whose Id is unlocked as an accessory but not as an arena are
	/// unlocked first and reported to analytics as purchases.
	/// </summary>
	public bool CleanPlayerData()
	{
		// Make sure all arenas have been properly unlocked
		foreach (var desc in ArenaManager.Instance.GetArenaDescs())
		{
			if (PlayerSaveDataManager.Instance.IsAccessoryUnlocked(desc.Id) &&
				!PlayerSaveDataManager.Instance.IsArenaUnlocked(desc.Id))
			{
				PlayerSaveDataManager.Instance.UnlockArena(desc.Id);
				AnalyticsManager.Instance.RecordArenaPurchase(desc.Id, true);
			}
		}

		var isDirty = false;

		// Load all configs
		var configByIds = new Dictionary<int, BladeConfiguration>();
		var configIdToLayer = new Dictionary<int, string>();
		var layerToLayerId = new Dictionary<string, int>();

		// Configurations are indexed by Id; if two share an Id, the one enumerated later
		// overwrites the earlier one.
		var allConfigs = Resources.LoadAll<BladeConfiguration>("BladeParts/Configurations");
		foreach (var config in allConfigs)
		{
			var layer = config.Layer.name;
			var id = config.Id;

			configIdToLayer[id] = layer;
			configByIds[id] = config;
		}

		// Check all the blades and make sure that:
		// 1. All the config have matching layers
		// 2. There is only one of each layer
		var badConfigs = new HashSet<int>();
		foreach (var bladeSlot in PlayerSaveDataManager.Instance.mBladeSlots)
		{
			// The top part's object name is the layer that every configuration in this slot must
			// match.
			var topLayer = bladeSlot.mTop.ObjectName;

			var modifiedConfig = new List<int>();
			foreach (var configId in bladeSlot.mConfigurationIds)
			{
				string layer;
				// An Id with no loaded configuration is dropped from the slot and marks the data
				// dirty, but nothing can be rebuilt for it because its parts are unknown.
				if (!configIdToLayer.TryGetValue(configId, out layer))
				{
					isDirty = true;
				}
				else
				{
					// A configuration on a different layer is also dropped, but its Id is kept so
					// a blade can be rebuilt from it below; since badConfigs is a set, an Id found
					// in several slots is rebuilt once.
					if (layer != topLayer)
					{
						isDirty = true;
						badConfigs.Add(configId);
					}
					else
					{
						modifiedConfig.Add(configId);
					}
				}
			}
			bladeSlot.mConfigurationIds = modifiedConfig;
		}

		foreach (var badConfigId in badConfigs)
		{
			BladeConfiguration config;
			if (configByIds.TryGetValue(badConfigId, out config))
			{
				// The rebuilt blade uses the configuration's top, middle and bottom part ids and
				// keeps the configuration's Id.
				var fixedBlade = new BladeDescription(config.GetTopPartId(), config.GetMiddlePartId(), config.GetBottomPartId(), 1, 1, 1);
				fixedBlade.Id = badConfigId;
				PlayerSaveDataManager.Instance.AddBlade(fixedBlade, true);
			}
		}

		return isDirty;
	}

	/// <summary>
	/// Profile attributes changed since the last event go out before the game closes.
	/// </summary>
	void OnApplicationQuit()
	{
		AnalyticsManager.Instance.UploadData();
	}

	// Update is called once per frame
	void Update()
    {
		// In debug builds, pressing U unlocks everything.
		if (Input.GetKeyDown(KeyCode.U) && Debug.isDebugBuild)
		{
			PlayerSaveDataManager.Instance.UnlockAll();
		}

		if(BattleSimulator.Instance.IsActive())
		{
			BattleSimulator.Instance.Update();
		}
		else if (mPaused == false)
		{
			// Unscaled real time is consumed in steps of kFixedUpdateTime, so simulation speed
			// does not depend on frame rate. A long frame runs several steps, and the loop keeps
			// running while any time remains, which leaves the accumulator in (-kFixedUpdateTime,
			// 0].
			mFixedUpdateTime += Time.unscaledDeltaTime;
			while (mFixedUpdateTime > 0)
			{
				// In each step, the updates are bracketed by StartUpdate and EndUpdate on the
				// blade, projectile and power-up managers.
				BladeManager.Instance.StartUpdate();
				CameraManager.Instance.StartUpdate();
				ProjectileManager.Instance.StartUpdate();
				PowerUpManager.Instance.StartUpdate();

				TimingManager.Instance.Update(TimingManager.kFixedUpdateTime);
				NetworkConnectionManager.Instance.Update(TimingManager.kFixedUpdateTime);
				GameStateManager.Instance.Update(TimingManager.Instance.GetFixedUpdateDeltaTime());
				AIBrain.Instance.Update(TimingManager.Instance.GetFixedUpdateDeltaTime());
				BladeManager.Instance.Update(TimingManager.Instance.GetFixedUpdateDeltaTime());
				BladeCollider.Instance.Update(TimingManager.Instance.GetFixedUpdateDeltaTime());
				ProjectileManager.Instance.Update(TimingManager.Instance.GetFixedUpdateDeltaTime());
				PowerUpManager.Instance.Update(TimingManager.Instance.GetFixedUpdateDeltaTime());
				TrailManager.Instance.Update(TimingManager.Instance.GetFixedUpdateDeltaTime());
				
				BladeManager.Instance.EndUpdate();
				ProjectileManager.Instance.EndUpdate();
				PowerUpManager.Instance.EndUpdate();

				mFixedUpdateTime -= TimingManager.kFixedUpdateTime;

				PlatformCore.UpdateCore(TimingManager.kFixedUpdateTime);
				CameraManager.Instance.Update(TimingManager.kFixedUpdateTime);

				NetworkVariableManager.Instance.CleanOldFrames();
			}
			// Because the accumulator ends at or below zero, this fraction lies in (0, 1]. For
			// example, a leftover of a quarter step below zero gives 0.75, which places rendered
			// objects three quarters of the way into the last step.
			var interpolationPercent = (TimingManager.kFixedUpdateTime + mFixedUpdateTime) / TimingManager.kFixedUpdateTime;
			BladeManager.Instance.SetInterpolatedPos(interpolationPercent);
			ProjectileManager.Instance.SetInterpolatedPos(interpolationPercent);
			PowerUpManager.Instance.SetInterpolatedPos(interpolationPercent);
			CameraManager.Instance.SetInterpolatedPos(interpolationPercent);
			TrailManager.Instance.UpdateRender();
		}
		// UI and dialogs update every frame with unscaled time even when mPaused is true; popups
		// use scaled time.
		UIManager.Instance.Update(Time.unscaledDeltaTime);
        DialogManager.Instance.Update();
		PopupManager.Instance.Update(Time.deltaTime);
		if (mPaused == false)
		{
			// Effects advance only while mPaused is false.
			EffectManager.Instance.Update();
		}
	}
}

/*
 * Holds one player's progress in memory and moves it to and from the save file owned by
 * SaveLoadManager. Initialize builds empty stores and seeds starter slots, arenas and launchers.
 * LoadPlayerData then merges saved records over them, or rewrites the file from that fresh state
 * when the header is missing or its Version differs. Match methods update slot battle records,
 * global counters, coins and per-part experience, and remember the last award for display. Saving
 * asks each nested store to write its own named record. A backup pass drops identity, profile,
 * device and battle-history data but copies achievements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;

/// <summary>
/// Reached through Instance, whose constructor does nothing. Initialize must run before any other
/// member, because almost every accessor dereferences mPlayerStats or one of the other stores that
/// Initialize creates.
/// </summary>
public class PlayerSaveDataManager
{
	public PlayerSaveDataManager ()
	{
	}
	
	/// <summary>
	/// LoadPlayerData clears the save and starts over when the header's Version differs from this
	/// value, whether higher or lower. LoadPlayerData is also the only place that writes Version.
	/// </summary>
	public const int kSaveFileVersion = 10;
	/// <summary>
	/// Written to the header on every save and read back on load, then passed to each Load method.
	/// BladeBattle.Load reads the tournament and opponent names only when this is 1 or more. A file
	/// without the field leaves it at 0, so its battles load without those names.
	/// </summary>
	public const int kCompatibilityVersion = 1;

	/// <summary>
	/// Coin awards for matches. Outside tournaments, a win against a top of equal or higher level
	/// pays kPointsPerWin, plus kPointBonusForBurst on a burst. Beating a lower-level top pays
	/// kPointsPerBullyWin with no burst bonus. Spirit wins always pay the full win amount.
	/// </summary>
	public const int kPointsPerWin = 500;
	public const int kPointsPerBullyWin = 250;
	public const int kPointsPerDraw = 50;
	public const int kPointsPerLoss = 25;
	public const int kPointBonusForBurst = 100;
	
	/// <summary>
	/// Experience added to each of a slot's three parts after a match, with one constant per part
	/// type and result. AddPlayerWin also adds an underdog bonus to all three when the opponent's
	/// top outranks the local one.
	/// </summary>
	public const int kTopExpPointsPerWin = 2000;
	public const int kTopExpPointsPerDraw = 1000;
	public const int kTopExpPointsPerLoss = 500;
	
	public const int kMiddleExpPointsPerWin = 2000;
	public const int kMiddleExpPointsPerDraw = 1000;
	public const int kMiddleExpPointsPerLoss = 500;
	
	public const int kBottomExpPointsPerWin = 2000;
	public const int kBottomExpPointsPerDraw = 1000;
	public const int kBottomExpPointsPerLoss = 500;
	
	/// <summary>
	/// Owned blades in display order. The code that adds or loads slots keeps each slot's mIndex
	/// equal to its position here. Match methods index this list by slot number without range
	/// checks, so callers must pass a valid slot.
	/// </summary>
	public List<BladeSlot> mBladeSlots;
	
	PlayerBladeDatabase mBladeDatabase;

	PlayerStats mPlayerStats;

	/// <summary>
	/// Reused to build the per-slot record names BladeSlot0, BladeSlot1 and so on in LoadBladeSlots
	/// and SaveBladeSlots, instead of concatenating strings.
	/// </summary>
	StringBuilder mStringBuilder;

	StoreList mStoreItemList;
	
	Arenas mArenas;

	/// <summary>
	/// The award from the most recent match or training run, kept for display as base experience
	/// and points plus their bonus parts. Tournament matches leave these untouched until
	/// CommitTournamentCompletion sets them. Spirit wins set only mLastPointsBonus.
	/// </summary>
	int mLastExp;
	int mLastExpBonus;
	
	int mLastPoints;
	int mLastPointsBonus;

	/// <summary>
	/// Read from the save header in LoadPlayerData and passed to every Load call. It stays 0 when
	/// the header has no CompatibilityVersion field.
	/// </summary>
	int mCompatibilityVersion;

	static PlayerSaveDataManager s_Instance;
	public static PlayerSaveDataManager Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new PlayerSaveDataManager();
			}
			return s_Instance;
		}
	}

	public int LastExp
	{
		get { return mLastExp; }
	}

	public int LastExpBonus
	{
		get { return mLastExpBonus; }
	}

	public int LastPoints
	{
		get { return mLastPoints; }
	}

	public int LastPointsBonus
	{
		get { return mLastPointsBonus; }
	}
	
	/// <summary>
	/// Index into mBladeSlots. It is -1 in a new PlayerStats until CreateInitalSlots or a loaded
	/// value sets it. AddBlade and EquipVariant also move it.
	/// </summary>
	public int CurrentBlade
	{
		get { return mPlayerStats.mCurrentBlade; }
		set { mPlayerStats.mCurrentBlade = value; }
	}
	
	public int CurrentArena
	{
		get { return mPlayerStats.mCurrentArena; }
		set { mPlayerStats.mCurrentArena = value; }
	}

	public bool NewStoreItemsViewed
	{
		get { return mPlayerStats.mNewStoreItemsViewed; }
		set { mPlayerStats.mNewStoreItemsViewed = value; }
	}
	/// <summary>
	/// Setting it to true also writes a marker line to the Unity log before storing the flag.
	/// </summary>
	public bool StoreSoldOut
	{
		get { return mPlayerStats.mStoreSoldOut; }
		set 
		{ 
			if (value)
			{
				Debug.Log(">>>>>>>>>>SOLD OUT<<<<<<<<<<<<");
			}
			mPlayerStats.mStoreSoldOut = value; 
		}
	}

	public int CurrentAchievementTier
	{
		get { return mPlayerStats.mCurrentAchievementTier; }
		set { mPlayerStats.mCurrentAchievementTier = value; }
	}

	public int BeymasterPoints
	{
		get { return mPlayerStats.mBeymasterPoints; }
		set { mPlayerStats.mBeymasterPoints = value; }
	}

	/// <summary>
	/// Returns the stats object's own list, so a caller's changes are saved with PlayerStats,
	/// except in backups, which leave friends out.
	/// </summary>
	public List<Friend> Friends
	{
		get { return mPlayerStats.mFriends; }
    }

	/// <summary>
	/// True once Initialize has created the stats object. It does not tell whether LoadPlayerData
	/// has run yet.
	/// </summary>
	public bool IsInitialized
	{
		get { return mPlayerStats != null; }
	}
	
	/// <summary>
	/// Must run before LoadPlayerData. It replaces every store with an empty one and then seeds the
	/// starter data that loading merges into. Calling it again throws away all in-memory progress.
	/// </summary>
	public void Initialize ()
	{
		mStringBuilder = new StringBuilder(64);
		mBladeDatabase = new PlayerBladeDatabase();
		
		mBladeSlots = new List<BladeSlot>();
		mPlayerStats = new PlayerStats();
		mStoreItemList = new StoreList();
		mArenas = new Arenas();

		// Starter data goes in first, so LoadBladeSlots can merge saved slots into these by
		// configuration id, and Arenas.Load can add saved ids to the starter ones.
		CreateInitalSlots();
	}
	
	/// <summary>
	/// The header record decides between loading and starting fresh. Example: a file whose Version
	/// is 9 is cleared and rewritten from the in-memory starter state. A file with a header but no
	/// Version field is loaded as it is.
	/// </summary>
	public void LoadPlayerData()
	{
		bool createFreshSave = false;

		SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();

		//check the verison. if this is old or new, scrap it, and mark the need for a resave at the end.
		SaveLoadManager.SaveLoadRecord header = file.GetSaveLoadRecord("Header", false);
		if (header != null)
		{
			SaveLoadManager.SaveLoadField field = header.GetSaveLoadField("Version", false);
			// Only a present Version that differs from kSaveFileVersion forces a reset. A missing
			// field does not.
			if (null != field && field.Integer != kSaveFileVersion)
			{
				SaveLoadManager.Instance.ClearSave();
				createFreshSave = true;
			}

			field = header.GetSaveLoadField("CompatibilityVersion", false);
			if (null != field)
			{
				mCompatibilityVersion = field.Integer;
			}
		}
		else
		{
			createFreshSave = true;
		}

		// Each store looks up its own named record and keeps its in-memory defaults when that
		// record is absent.
		if(!createFreshSave)
		{
			//just load in data here.
			LoadBladeSlots(file,mCompatibilityVersion);
			mBladeDatabase.Load(mCompatibilityVersion);
			mPlayerStats.Load(mCompatibilityVersion);
			mStoreItemList.Load(mCompatibilityVersion);
			mArenas.Load(mCompatibilityVersion);
		}
		else //resave since we have a new file.
		{
			// Recreates the header with the current Version, so the next launch loads instead of
			// resetting. It then writes out the starter state that Initialize built.
			header = file.GetSaveLoadRecord("Header", true);
			SaveLoadManager.SaveLoadField field = header.GetSaveLoadField("Version", true);
			field.Integer = kSaveFileVersion;
			SavePlayerData();
		}
	}
	
	/// <summary>
	/// Writes the current state into the live save file, then asks SaveLoadManager to save it. With
	/// pushToServer, a second, separate file is filled in backup mode and handed to RequestSave.
	/// Otherwise RequestSave receives null.
	/// </summary>
	public void SavePlayerData( bool pushToServer = false )
	{
		SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
		SavePlayerData(file, false);

		if (pushToServer)
		{
			SaveLoadManager.SaveLoadFile backupFile = new SaveLoadManager.SaveLoadFile();
			SavePlayerData(backupFile, true);
			SaveLoadManager.Instance.RequestSave(backupFile);
		}
		else
		{
			SaveLoadManager.Instance.RequestSave(null);
		}
	}

	/// <summary>
	/// Does the same in-memory write as SavePlayerData, but calls WriteSaveFileToDisk directly
	/// instead of RequestSave and never builds a backup.
	/// </summary>
	public void ForcePlayerSaveData()
	{
		SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
		SavePlayerData(file, false);
		SaveLoadManager.Instance.WriteSaveFileToDisk();
	}

	/// <summary>
	/// Fills file with every store's record. Only CompatibilityVersion goes into the header here;
	/// Version is set by LoadPlayerData when a fresh file begins. In backup mode, PlayerStats and
	/// the slots skip their personal and history fields, and achievement records are copied in from
	/// the live file.
	/// </summary>
	public void SavePlayerData(SaveLoadManager.SaveLoadFile file, bool forBackup)
	{
		SaveLoadManager.SaveLoadRecord header = file.GetSaveLoadRecord("Header", true);
		SaveLoadManager.SaveLoadField field = header.GetSaveLoadField("CompatibilityVersion", true);
		field.Integer = kCompatibilityVersion;

        //for backup we must also save achievements.
        if (forBackup)
        {
            SaveLoadManager.SaveLoadFile localFile = SaveLoadManager.Instance.GetSaveLoadFile();
            // Copies the records Achievement0 through Achievement3. LoadAchievement always reads
            // the live save, so any achievement missing there is simply skipped.
            for (int i = 0; i < 4; ++i)
            {
                string achievementName = "Achievement" + i;
                //first get the local one and check if it is here, if it is, then save it to this file.
                BaseAchievement achievement = LoadAchievement(achievementName);
                if (achievement != null)
                {
                    SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord(achievementName, true);
                    achievement.Save(record);
                }
            }

            BaseAchievement weeklyAchievement = LoadAchievement("WeeklyAchievement");
            if (weeklyAchievement != null)
            {
                SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("WeeklyAchievement", true);
                weeklyAchievement.Save(record);
            }

            //save available achievements too, skipping a missing list as above.
            List<AchievementManager.AchievementType> availableAchievementTypes = LoadAvailableAchievements("AvailableAchievmentTypes");
            if (availableAchievementTypes != null)
                SaveAvailableAchievements(file, "AvailableAchievmentTypes", availableAchievementTypes);

            //save available achievements too.
            List<AchievementManager.AchievementType> availableWeeklyAchievementTypes = LoadAvailableAchievements("AvailableWeeklyAchievementTypes");
            if (availableWeeklyAchievementTypes != null)
                SaveAvailableAchievements(file, "AvailableWeeklyAchievementTypes", availableWeeklyAchievementTypes);
        }
		
		// Each call below writes its own named record: PlayerData plus BladeSlotN, BladeDatabase,
		// PlayerStats, StoreList and Arenas.
		SaveBladeSlots(file,forBackup);
		mBladeDatabase.Save(file,forBackup);
		mPlayerStats.Save(file,forBackup);
		mStoreItemList.Save(file,forBackup);

		mArenas.Save(file,forBackup);
	}
	

	/// <summary>
	/// Sets the part's bits in the tutorial bitmask, and bits already set stay set. Example: a
	/// state of 1 becomes 5 after completing a part whose value is 4.
	/// </summary>
	public void CompletedTutorialPart(TutorialFlags part)
	{
		mPlayerStats.mNumTutorialState |= (int)part;
	}

	public bool MusicEnabled
	{
		get { return mPlayerStats.mMusicEnabled; }
		set { mPlayerStats.mMusicEnabled = value; }
	}
	public bool SFXEnabled
	{
		get { return mPlayerStats.mSFXEnabled; }
		set { mPlayerStats.mSFXEnabled = value; }
	}
	public bool PushNotificationsEnabled
	{
		get { return mPlayerStats.mPushNotificationsEnabled; }
		set { mPlayerStats.mPushNotificationsEnabled = value; }
	}

	public bool UsedMultiplayer
	{
		get { return mPlayerStats.mUsedMultiplayer; }
		set { mPlayerStats.mUsedMultiplayer = value; }
	}
	
	public bool UsedAvatarTrack
	{
		get { return mPlayerStats.mUsedAvatarTrack; }
		set { mPlayerStats.mUsedAvatarTrack = value; }
	}
	
	public bool NotifiedTournament
	{
		get { return mPlayerStats.mNotifiedTournament; }
		set { mPlayerStats.mNotifiedTournament = value; }
	}

    public DateTime LastMessage
    {
        get { return mPlayerStats.mLastMessage; }
        set { mPlayerStats.mLastMessage = value; }
    }

	public ProfileRegion ProfileRegion
	{
		get { return mPlayerStats.mProfileRegion; }
		set { mPlayerStats.mProfileRegion = value; }
	}

	public int ProfileIcon
	{
		get { return mPlayerStats.mProfileIcon; }
		set { mPlayerStats.mProfileIcon = value; }
	}

	public Color ProfileIconColor
	{
		get { return mPlayerStats.mProfileIconColor; }
		set { mPlayerStats.mProfileIconColor = value; }
	}

	public bool AcceptsInvites
	{
		get { return mPlayerStats.mAcceptsInvites; }
		set { mPlayerStats.mAcceptsInvites = value; }
	}

	public bool TimeUnlocked
	{
		get { return mPlayerStats.mTimeUnlocked; }
		set { mPlayerStats.mTimeUnlocked = value; }
	}

	public ProfileInfo PlayerProfile
	{
		get
		{
			return new ProfileInfo { Tumbler1 = (short)mPlayerStats.mNameTumbler1, 
				                     Tumbler2 = (short)mPlayerStats.mNameTumbler2, 
				                     Suffix = mPlayerStats.mNameSuffix, 
				                     BeymasterPoints = mPlayerStats.mBeymasterPoints, 
				                     Region = mPlayerStats.mProfileRegion,
				                     Icon = mPlayerStats.mProfileIcon,
				                     IconColor = mPlayerStats.mProfileIconColor,
				                     AcceptsInvites = mPlayerStats.mAcceptsInvites };
		}
	}

	//one time things that we just want to set once, and not unset, and return if we have completed or not.
	public bool HasCompletedTraining(Ability.AbilityType type)
	{
		// Any ability type other than the four listed reports false.
		switch(type)
		{
		case Ability.AbilityType.ATTACK:
			return mPlayerStats.mAttackTraining;

		case Ability.AbilityType.STAMINA:
			return mPlayerStats.mStaminaTraining;
			
		case Ability.AbilityType.DEFEND:
			return mPlayerStats.mDefenseTraining;
			
		case Ability.AbilityType.BALANCED:
			return mPlayerStats.mBalanceTraining;
		}

		return false;
	}

	/// <summary>
	/// Other ability types are ignored. These flags are only ever set here; ResetTutorial clears
	/// the tutorial bits but not these.
	/// </summary>
	public void MarkTrainingComplete(Ability.AbilityType type)
	{
		switch(type)
		{
		case Ability.AbilityType.ATTACK:
			mPlayerStats.mAttackTraining = true;
			break;

		case Ability.AbilityType.STAMINA:
			mPlayerStats.mStaminaTraining = true;
			break;
			
		case Ability.AbilityType.DEFEND:
			mPlayerStats.mDefenseTraining = true;
			break;
			
		case Ability.AbilityType.BALANCED:
			mPlayerStats.mBalanceTraining = true;
			break;
		}
	}

	/// <summary>
	/// True if any bit of part is set in the mask. A combined flag value therefore counts as done
	/// when only one of its bits is set.
	/// </summary>
	public bool HasCompletedTutorialPart(TutorialFlags part)
	{
		return ((mPlayerStats.mNumTutorialState & (int)part) != 0);
	}

	/// <summary>
	/// Returns -1 until a round is set or loaded.
	/// </summary>
	public int GetLastKnownTournamentRound()
	{
		return mPlayerStats.mNumTournamentRound;
	}

	public void SetLastKnownTournamentRound(int round)
	{
		mPlayerStats.mNumTournamentRound = round;
	}

	/// <summary>
	/// Records the training reward for display. The first run gives 500 experience to each part of
	/// the current blade and shows 500. Later runs show zero and add nothing.
	/// </summary>
	public void TrainingDone(bool firstTime)
	{
		mLastExp = firstTime ? 500 : 0;
		mLastExpBonus = 0;
		
		mLastPoints = 0;
		mLastPointsBonus = 0;
		
		if(firstTime)
		{
			// CurrentBlade must index a valid slot.
			mBladeDatabase.AddExperiencePoints(mBladeSlots[CurrentBlade].mTop.ObjectName,
			                                   BladeManager.BladePartType.TOP,
			                                   500);
			mBladeDatabase.AddExperiencePoints(mBladeSlots[CurrentBlade].mMiddle.ObjectName,
			                                   BladeManager.BladePartType.MIDDLE,
			                                   500);
			mBladeDatabase.AddExperiencePoints(mBladeSlots[CurrentBlade].mBottom.ObjectName,
			                                   BladeManager.BladePartType.BOTTOM,
			                                   500);
		}

	}
	/// <summary>
	/// Clears every tutorial bit. The training flags and the other stats are kept.
	/// </summary>
	public void ResetTutorial()
	{
		mPlayerStats.mNumTutorialState = 0;
	}

	/// <summary>
	/// Builds the display name from the two name tumblers through NameGeneratorUtility, and appends
	/// the numeric suffix unless it is -1. Example: a suffix of 42 gives first name plus second
	/// name plus "42". The result is empty until both tumblers are set.
	/// </summary>
	public string UserName
	{
		get 
		{
			if (!HasUserName())
			{
				return string.Empty;
			}

			string newName = NameGeneratorUtility.GetFirstName(mPlayerStats.mNameTumbler1) +
                             NameGeneratorUtility.GetSecondName(mPlayerStats.mNameTumbler2);

			if (mPlayerStats.mNameSuffix != -1)
			{
				newName += mPlayerStats.mNameSuffix;
			}

			return newName;
		}
	}

	/// <summary>
	/// Builds custom authentication values for the Photon client from the name and token read
	/// through the singleton Instance. The chat variant below sends the same three parameters and
	/// also sets UserId.
	/// </summary>
	public AuthenticationValues AuthValues
	{
		get
		{
			AuthenticationValues authValues = new AuthenticationValues();
			authValues.AuthType = CustomAuthenticationType.Custom;

			string baseName = PlayerSaveDataManager.Instance.BaseName;
			int nameSuffix = PlayerSaveDataManager.Instance.NameSuffix;
			string userToken = PlayerSaveDataManager.Instance.UserToken;

			authValues.AddAuthParameter("game_username", baseName);
			authValues.AddAuthParameter("game_username_suffix", nameSuffix.ToString());
			authValues.AddAuthParameter("token", userToken);

			return authValues;
		}
	}

	public ExitGames.Client.Photon.Chat.AuthenticationValues ChatAuthValues
	{
		get
		{
			ExitGames.Client.Photon.Chat.AuthenticationValues authValues = new ExitGames.Client.Photon.Chat.AuthenticationValues();
            authValues.AuthType = ExitGames.Client.Photon.Chat.CustomAuthenticationType.Custom;

			string baseName = PlayerSaveDataManager.Instance.BaseName;
			int nameSuffix = PlayerSaveDataManager.Instance.NameSuffix;
			string userToken = PlayerSaveDataManager.Instance.UserToken;

			// UserId uses the same base#suffix form as NetworkUserName.
			authValues.UserId = baseName + "#" + nameSuffix;
			authValues.AddAuthParameter("game_username", baseName);
			authValues.AddAuthParameter("game_username_suffix", nameSuffix.ToString());
			authValues.AddAuthParameter("token", userToken);

			return authValues;
		}
    }

	/// <summary>
	/// Packs both tumblers into one integer, with tumbler1 in the low 16 bits and tumbler2 shifted
	/// above it, and returns its decimal text. Example: tumbler1 5 and tumbler2 2 give 5 | 131072 =
	/// 131077, so "131077". The fields stay apart only while tumbler1 is below 65536.
	/// </summary>
	public string BaseName
	{
		get
		{
			if (!HasUserName())
			{
				return string.Empty;
			}

			return ((mPlayerStats.mNameTumbler1 | (mPlayerStats.mNameTumbler2 << 16))).ToString();
		}
	}

	/// <summary>
	/// Example: base name 131077 with suffix 42 gives "131077#42". With no name and a suffix of -1,
	/// the result is "#-1".
	/// </summary>
	public string NetworkUserName
	{
		get { return BaseName + "#" + NameSuffix; }
	}


	public string UserToken
	{
		get { return mPlayerStats.mUserToken; }
		set { mPlayerStats.mUserToken = value; }
	}

	public string TransferCode
	{
		get { return mPlayerStats.mTransferCode; }
		set { mPlayerStats.mTransferCode = value; }
	}

	public int NameTumbler1
	{
		get { return mPlayerStats.mNameTumbler1; }
		set { mPlayerStats.mNameTumbler1 = value; }
	}

	public int NameTumbler2
	{
		get { return mPlayerStats.mNameTumbler2; }
		set { mPlayerStats.mNameTumbler2 = value; }
	}

	public int NameSuffix
	{
		get { return mPlayerStats.mNameSuffix; }
		set { mPlayerStats.mNameSuffix = value; }
	}

	public string RandomId
	{
        get { return mPlayerStats.mRandomId; }
		set { mPlayerStats.mRandomId = value; } 
	}

	/// <summary>
	/// Returns a new random GUID string on each call without storing it. Assign the result to
	/// RandomId to keep it.
	/// </summary>
	public string GenerateRandomId()
	{
		return System.Guid.NewGuid().ToString();
	}

	public void SetUserName(int tumbler1, int tumbler2)
	{
		mPlayerStats.mNameTumbler1 = tumbler1;
		mPlayerStats.mNameTumbler2 = tumbler2;
	}

	/// <summary>
	/// Sets the three identity fields together. The token set here is what IsRegistered tests.
	/// </summary>
	public void InitializeUser(string userToken, int nameSuffix, string transferCode)
	{
		mPlayerStats.mUserToken = userToken;
		mPlayerStats.mNameSuffix = nameSuffix;
		mPlayerStats.mTransferCode = transferCode;
	}

	/// <summary>
	/// A value of -1 in either tumbler means no name. Both tumblers start at -1 until SetUserName
	/// or a load sets them.
	/// </summary>
	public bool HasUserName()
	{
		return (mPlayerStats.mNameTumbler1 != -1 && mPlayerStats.mNameTumbler2 != -1);
	}

	/// <summary>
	/// Registered means the user token is non-empty. The name may still be unset.
	/// </summary>
	public bool IsRegistered()
	{
		return !string.IsNullOrEmpty(mPlayerStats.mUserToken);
	}

	public StoreList GetStoreItemList()
	{
		return mStoreItemList;
	}

	/// <summary>
	/// Returns null for any index outside the list instead of throwing.
	/// </summary>
	public BladeSlot GetBladeSlot(int index)
	{
		if (index >= 0 && index < mBladeSlots.Count)
		{
			return mBladeSlots[index];
		}
		
		return null;
	}
	
	/// <summary>
	/// GetBladeSlot gives null for a bad index, and this method then reads the slot's parts, so
	/// slotIndex must be valid. The levels come from stored experience per part name.
	/// </summary>
	public BladeDescription GetBladeDescription(int slotIndex)
	{
		BladeSlot slot = GetBladeSlot(slotIndex);
		
		return new BladeDescription(slot.mTop, slot.mMiddle, slot.mBottom,
		                            GetBladeSlotTopPartLevel(slotIndex),
		                            GetBladeSlotMiddlePartLevel(slotIndex),
		                            GetBladeSlotBottomPartLevel(slotIndex));
	}
	
	/// <summary>
	/// Returns the first slot that lists configurationId, or 0 when none does. A miss therefore
	/// looks the same as a real match in slot 0.
	/// </summary>
	public int GetBladeSlotIndex(int configurationId)
	{
		for (int i = 0; i < mBladeSlots.Count; ++i)
		{
			if (mBladeSlots[i].mConfigurationIds.Contains(configurationId))
			{
				return i;
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// Returns 0 for an out-of-range index. A real slot is always level 1 or higher, because
	/// GetLevelFromExpPoints starts counting at 1.
	/// </summary>
	public int GetBladeSlotTopPartLevel(int index)
	{
		if (index >= 0 && index < mBladeSlots.Count)
		{
			return GetBladeTopLevel(mBladeSlots[index].mTop.ObjectName);
		}
		
		return 0;
	}
	
	public int GetBladeSlotMiddlePartLevel(int index)
	{
		if (index >= 0 && index < mBladeSlots.Count)
		{
			return GetBladeMiddleLevel(mBladeSlots[index].mMiddle.ObjectName);
		}
		
		return 0;
	}
	
	public int GetBladeSlotBottomPartLevel(int index)
	{
		if (index >= 0 && index < mBladeSlots.Count)
		{
			return GetBladeBottomLevel(mBladeSlots[index].mBottom.ObjectName);
		}
		
		return 0;
	}
	
	/// <summary>
	/// Experience is kept per part name and type only, so every variant of a part shares one level.
	/// </summary>
	public int GetBladePartLevel(BladePartId partId)
	{
		return GetLevelFromExpPoints(mBladeDatabase.GetExperiencPoints(partId.ObjectName, partId.PartType));
	}

	public int GetBladeTopLevel(string part)
	{
		return GetLevelFromExpPoints(mBladeDatabase.GetExperiencPoints(part, BladeManager.BladePartType.TOP));
	}
	
	public int GetBladeMiddleLevel(string part)
	{
		return GetLevelFromExpPoints(mBladeDatabase.GetExperiencPoints(part, BladeManager.BladePartType.MIDDLE));
	}
	
	public int GetBladeBottomLevel(string part)
	{
		return GetLevelFromExpPoints(mBladeDatabase.GetExperiencPoints(part, BladeManager.BladePartType.BOTTOM));
	}

	public int GetBladeTopExp(string part)
	{
		return mBladeDatabase.GetExperiencPoints(part, BladeManager.BladePartType.TOP);
	}
	
	public int GetBladeMiddleExp(string part)
	{
		return mBladeDatabase.GetExperiencPoints(part, BladeManager.BladePartType.MIDDLE);
	}
	
	public int GetBladeBottomExp(string part)
	{
		return mBladeDatabase.GetExperiencPoints(part, BladeManager.BladePartType.BOTTOM);
    }
	
	public PlayerBladeDatabase GetBladeDatabase()
	{
		return mBladeDatabase;
	}
	
	/// <summary>
	/// Adds a scanned or purchased blade and makes its slot the current blade. A promo-contest
	/// blade always gets a new slot. Otherwise the blade goes into the first slot that already
	/// lists its configuration id or has a top with the same object name. With no such slot, a new
	/// one is appended. The slot thumbnails are refreshed in every case.
	/// </summary>
	public void AddBlade(BladeDescription description, bool wasScanned = false)
	{
		bool isPromoContest = (PromoContestManager.Instance.GetContest(description.Id) != null);

		// Both tests run per slot in list order. An earlier slot sharing the top name therefore
		// wins over a later slot that holds the configuration id.
		for (int i = 0; i < mBladeSlots.Count; ++i)
		{
			// If we find a blade whose configurationID matches one we already have then replace it w/ the latest
			if (mBladeSlots[i].mConfigurationIds.Contains(description.Id) && !isPromoContest )
			{
				// The scanned flag only accumulates: once true, it stays true. This branch does
				// not add the part variants to the blade database.
				mBladeSlots[i].mWasScanned |= wasScanned;
				mBladeSlots[i].mTop = description.Top;
				mBladeSlots[i].mMiddle = description.Middle;
				mBladeSlots[i].mBottom = description.Bottom;
				
				mPlayerStats.mCurrentBlade = i;
                BladeThumbManager.Instance.UpdateSlotThumb(mBladeSlots[i], true);
                BladeThumbManager.Instance.UpdateSlotThumb(mBladeSlots[i], false);
                return;
			}
			else if( description.Top.ObjectName == mBladeSlots[i].mTop.ObjectName && !isPromoContest )
			{
				mBladeDatabase.AddVariant(description.Top);
				mBladeDatabase.AddVariant(description.Middle);
				mBladeDatabase.AddVariant(description.Bottom);
				
				mBladeSlots[i].mWasScanned |= wasScanned;
				mBladeSlots[i].mTop = description.Top;
				mBladeSlots[i].mMiddle = description.Middle;
				mBladeSlots[i].mBottom = description.Bottom;
  
				mBladeSlots[i].AddConfigurationId(description.Id);
				
				mPlayerStats.mCurrentBlade = i;
                BladeThumbManager.Instance.UpdateSlotThumb(mBladeSlots[i], true);
                BladeThumbManager.Instance.UpdateSlotThumb(mBladeSlots[i], false);
                return;
			} 
		}
		
		BladeSlot newBlade = new BladeSlot(description.Top, description.Middle, description.Bottom, mBladeSlots.Count);
		
		newBlade.AddConfigurationId(description.Id);
		
		mBladeDatabase.AddVariant(description.Top);
		mBladeDatabase.AddVariant(description.Middle);
		mBladeDatabase.AddVariant(description.Bottom);
		
		newBlade.mWasScanned = wasScanned;
		// The constructor does not store its index argument, so mIndex is set here to the new
		// slot's position.
		newBlade.mIndex = mBladeSlots.Count;
		
		mBladeSlots.Add (newBlade);
		
		mPlayerStats.mCurrentBlade = mBladeSlots.Count - 1;

        BladeThumbManager.Instance.UpdateSlotThumb(newBlade, true);
        BladeThumbManager.Instance.UpdateSlotThumb(newBlade, false);
    }
	
	/// <summary>
	/// Swaps id into every slot whose top, middle or bottom has the same object name. A middle or
	/// bottom part shared by several slots therefore changes in all of them. Only a top match moves
	/// the current blade. Returns the last slot changed, or null when no slot uses that part name.
	/// </summary>
	public BladeSlot EquipVariant(BladePartId id)
	{
		BladeSlot updatedSlot = null;

		for (int i = 0; i < mBladeSlots.Count; ++i)
		{
			bool updated = false;
			BladeSlot slot = mBladeSlots[i];
			
			if (id.ObjectName == slot.mTop.ObjectName)
			{
				updated = true;
				slot.mTop = id;
				mPlayerStats.mCurrentBlade = i;
			}
			
			if (id.ObjectName == slot.mMiddle.ObjectName)
			{
				slot.mMiddle = id;
				updated = true;
			}
			
			if (id.ObjectName == slot.mBottom.ObjectName)
			{
				slot.mBottom = id;
				updated = true;
			}
			
			if (updated)
			{
				updatedSlot = slot;
			}
		}

		return updatedSlot;
	}

	/// <summary>
	/// Only the first slot whose top name matches is considered. The exact top variant in
	/// description must be unlocked in the database, otherwise the answer is false.
	/// </summary>
	public bool HasBladeBeenScanned(BladeDescription description)
	{
		for (int i = 0; i < mBladeSlots.Count; ++i)
		{
			if (description.Top.ObjectName == mBladeSlots[i].mTop.ObjectName)
			{
				if (mBladeDatabase.IsVariantUnlocked(description.Top))
				{
					// it doesn't matter what the other parts are because 
					// a particular top can only be unlocked by one layer and one disk.
					return mBladeSlots[i].mWasScanned;
				}
				else
				{
					return false;
				}
			}
		}
		
		return false;
	}
	
	public bool HasAnyBladeBeenScanned()
	{
		for (int i = 0; i < mBladeSlots.Count; ++i)
		{
			if (mBladeSlots[i].mWasScanned)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Checks only the first slot with a matching top name. It is true when that slot lists id and
	/// has been scanned.
	/// </summary>
	public bool HasBladeBeenScanned(BladeConfiguration configuration, int id)
	{
		for (int i = 0; i < mBladeSlots.Count; ++i)
		{
			if (configuration.GetTopPartId().ObjectName == mBladeSlots[i].mTop.ObjectName)
			{	
				return mBladeSlots[i].mConfigurationIds.Contains(id) && mBladeSlots[i].mWasScanned;
			}
		}
		
		return false;
	}

	/// <summary>
	/// A configuration counts as unlocked when any slot lists its id, whether the slot came from
	/// starter data, a load or AddBlade.
	/// </summary>
	public bool IsConfigurationUnlocked(int id)
	{
		return mBladeSlots.Exists(slot => slot.mConfigurationIds.Contains(id));
	}

	public bool IsPartUnlocked(BladePartId id)
	{
		return mBladeDatabase.IsVariantUnlocked(id);
	}

	/// <summary>
	/// Walks every blade configuration, matching tops against Layer, middles against Disk and
	/// bottoms against Driver. It returns false as soon as one configuration names the part with
	/// the same variant id. With no match, or an empty configuration list, it returns true.
	/// </summary>
	public bool IsBladePartDigital(BladePartId id)
	{
		BladeConfiguration[] configurations = BladeManager.Instance.GetBladeConfigurations();

		for (int i = 0; i < configurations.Length; ++i)
		{
			if (id.PartType == BladeManager.BladePartType.TOP)
			{
				if (configurations[i].Layer.name == id.ObjectName && configurations[i].TopVariant == id.VariantId)
				{
					return false;
				}
			}
			else if (id.PartType == BladeManager.BladePartType.MIDDLE)
			{
				if (configurations[i].Disk.name == id.ObjectName && configurations[i].MiddleVariant == id.VariantId)
				{
					return false;
				}
			}
			else if (id.PartType == BladeManager.BladePartType.BOTTOM)
			{
				if (configurations[i].Driver.name == id.ObjectName && configurations[i].BottomVariant == id.VariantId)
				{
					return false;
				}
			}
		}
		
		return true;
	}

	public bool IsArenaUnlocked(int id)
	{
		return mArenas.IsArenaUnlocked(id);
	}

	/// <summary>
	/// Unlocking also makes the arena current, so CreateInitalSlots leaves the last starter arena
	/// selected.
	/// </summary>
	public void UnlockArena(int id)
	{
		mArenas.UnlockArena(id);

		// autoequip the unlocked arena
		mPlayerStats.mCurrentArena = id; 
	}

    /// <summary>
    /// Ignores id and reports every launcher as unlocked. mUnlockedLaunchers is not consulted.
    /// </summary>
    public bool IsLauncherUnlocked(int id)
    {
        return true;
    }

	/// <summary>
	/// False while the list is null. A new PlayerStats starts with a default icon list, so it is
	/// normally non-null.
	/// </summary>
	public bool IsPlayerIconUnlocked(int id)
	{
		return mPlayerStats.mUnlockedPlayerIcons != null && mPlayerStats.mUnlockedPlayerIcons.Contains(id);
	}

	public bool HasPlayerLoadedVideo(string videoId)
	{
		if (null == mPlayerStats.mLoadedVideos)
			return false;

		return mPlayerStats.mLoadedVideos.Contains(videoId);
	}

	public bool HasPlayerWatchedVideo(string videoId)
	{
		if (null == mPlayerStats.mWatchedVideos)
			return false;

		return mPlayerStats.mWatchedVideos.Contains(videoId);
	}

	/// <summary>
	/// Creates the list when it is null and adds id only once. Launchers, accessories and the two
	/// video lists use the same pattern.
	/// </summary>
	public void UnlockPlayerIcon(int id)
	{
		if (null == mPlayerStats.mUnlockedPlayerIcons)
		{
			mPlayerStats.mUnlockedPlayerIcons = new List<int>();
		}
		
		if (!mPlayerStats.mUnlockedPlayerIcons.Contains(id))
		{
			mPlayerStats.mUnlockedPlayerIcons.Add(id);
        }
    }
	
	public void FlagLoadedVideo(string videoId)
	{
		if (null == mPlayerStats.mLoadedVideos)
		{
			mPlayerStats.mLoadedVideos = new List<string>();
		}
		
		if (!mPlayerStats.mLoadedVideos.Contains(videoId))
		{
			mPlayerStats.mLoadedVideos.Add(videoId);
        }
    }
	
	public void FlagWatchedVideo(string videoId)
	{
		if (null == mPlayerStats.mWatchedVideos)
		{
			mPlayerStats.mWatchedVideos = new List<string>();
		}
		
		if (!mPlayerStats.mWatchedVideos.Contains(videoId))
		{
			mPlayerStats.mWatchedVideos.Add(videoId);
		}
	}

	/// <summary>
	/// Device ids are kept as one string joined with '|'. Example: adding a, then b, gives "a|b",
	/// and adding a again changes nothing.
	/// </summary>
	public void AddKnownDevice(string deviceId)
	{
		if (!IsDeviceKnown(deviceId))
		{
			if (string.IsNullOrEmpty(mPlayerStats.mKnownDevices))
			{
				mPlayerStats.mKnownDevices = deviceId;
			}
			else
			{
				mPlayerStats.mKnownDevices += "|" + deviceId;
			}
		}
	}

	/// <summary>
	/// A case-insensitive substring search over the whole joined string, not a per-entry
	/// comparison. Any stored id that contains deviceId counts as a match, and an empty deviceId
	/// matches whenever any device is stored.
	/// </summary>
	public bool IsDeviceKnown(string deviceId)
	{
		if (string.IsNullOrEmpty(mPlayerStats.mKnownDevices))
		{
			return false;
		}
		else
		{
			return (mPlayerStats.mKnownDevices.IndexOf(deviceId,StringComparison.OrdinalIgnoreCase) >= 0);
		}
	}

	public void ClearKnownDevices()
	{
		mPlayerStats.mKnownDevices = string.Empty;
	}

	public bool HasKnownDevice()
	{
		return !string.IsNullOrEmpty(mPlayerStats.mKnownDevices);
    }

	public bool NewVideosAvailable
	{
		get { return mPlayerStats.mNewVideosAvailable; }
		set { mPlayerStats.mNewVideosAvailable = value; }
    }
	public bool HasActiveWBBATournament
	{
		get { return mPlayerStats.mHasActiveWBBATournament; }
		set { mPlayerStats.mHasActiveWBBATournament = value; }
	}
	public int WBBARank
	{
		get { return mPlayerStats.mCurrWBBARank; }
		set { mPlayerStats.mCurrWBBARank = value; }
	}
	public DateTime AgeGateUnlockDate
	{
		get { return mPlayerStats.mAgeGateUnlockDate; }
		set { mPlayerStats.mAgeGateUnlockDate = value; }
	}
	public bool AgeGateLocked
	{
		get { return mPlayerStats.mAgeGateLocked; }
		set { mPlayerStats.mAgeGateLocked = value; }
    }
	public DateTime LastServerTime
    {
		get { return mPlayerStats.mLastServerTime; }
		set { mPlayerStats.mLastServerTime = value; }
    }
	public bool HasUnlockedRCButton
    {
		get { return mPlayerStats.mHasUnlockedRCButton; }
		set { mPlayerStats.mHasUnlockedRCButton = value; }
	}
	public DateTime LastVideosSync
	{
		get { return mPlayerStats.mLastVideoSync; }
		set { mPlayerStats.mLastVideoSync = value; }
	}

	public void UnlockLauncher(int id)
		{	
			if (null == mPlayerStats.mUnlockedLaunchers)
			{
				mPlayerStats.mUnlockedLaunchers = new List<int>();
			}
			
			if (!mPlayerStats.mUnlockedLaunchers.Contains(id))
			{
				mPlayerStats.mUnlockedLaunchers.Add(id);
			}
	}

	public void SetCurrentLauncher(int id)
	{
		mPlayerStats.mLauncherId = id;
	}

	public int GetCurrentLauncher()
	{
		return mPlayerStats.mLauncherId;
	}

	/// <summary>
	/// Returns 0 while the launcher list is null. Otherwise the count comes from LauncherManager,
	/// not from this list.
	/// </summary>
	public int GetNumUnlockedLaunchers()
	{
		if(null != mPlayerStats.mUnlockedLaunchers)
		{
			return LauncherManager.Instance.GetNumUnlockedLaunchers();
		}
		return 0;
	}

	public bool IsAccessoryUnlocked(int id)
	{
		return mPlayerStats.mUnlockedAccessories != null && mPlayerStats.mUnlockedAccessories.Contains(id);
	}

	public void UnlockAccessory(int id)
	{
		if (null == mPlayerStats.mUnlockedAccessories)
		{
			mPlayerStats.mUnlockedAccessories = new List<int>();
		}
		
		if (!mPlayerStats.mUnlockedAccessories.Contains(id))
		{
			mPlayerStats.mUnlockedAccessories.Add(id);
		}
	}
	
	/// <summary>
	/// Awards the points and experience the tournament gives for place. Points are added even when
	/// zero, but analytics is told only of positive amounts. Experience goes to all three parts of
	/// bladeSlot, which must be a valid index. The last-award fields are set with no bonus.
	/// </summary>
	public void CommitTournamentCompletion(int bladeSlot, Tournament tournament, int place)
	{
		// always award points.
		int points = tournament.GetPoints(place);
		int exp = tournament.GetExperience(place);
		
		mPlayerStats.mPoints += points;

		if (points > 0)
		{
			AnalyticsManager.Instance.RecordCoinsRecieved(points, "Tournament", "Place: " + place);
        }

        mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mTop.ObjectName,
		                      				         BladeManager.BladePartType.TOP,
		                    		                     exp);
		mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mMiddle.ObjectName,
		                    		                     BladeManager.BladePartType.MIDDLE,
		                    		                     exp);
		mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mBottom.ObjectName,
		                                   BladeManager.BladePartType.BOTTOM,
                                           exp);

		mLastExp = exp; // metagame exp
		mLastExpBonus = 0;
		
		mLastPoints = points; // metagame points
		mLastPointsBonus = 0;
	}
	
	/// <summary>
	/// Records a win for bladeSlot, which must index mBladeSlots, against the remote blade from
	/// BladeManager. The slot record and global counters update in every match. Coins and
	/// experience are awarded only outside a tournament, where CommitTournamentCompletion pays
	/// instead. The levels compared are the live local and remote top levels.
	/// </summary>
	public void AddPlayerWin(int bladeSlot, bool burst)
	{
		BeyBlade localBlade = BladeManager.Instance.GetLocalBlade();
		BeyBlade remoteBlade = BladeManager.Instance.GetRemoteBlade();
		
		// update per blade record.
		if (burst)
		{
			mBladeSlots[bladeSlot].mBursts++;
			mBladeSlots[bladeSlot].AddBattleRecord(false, remoteBlade.Top.GetBladePartId(), remoteBlade.Middle.GetBladePartId(), remoteBlade.Bottom.GetBladePartId(), remoteBlade.Top.Level, BattleResult.WinBurst);
		}
		else
		{
			mBladeSlots[bladeSlot].AddBattleRecord(false, remoteBlade.Top.GetBladePartId(), remoteBlade.Middle.GetBladePartId(), remoteBlade.Bottom.GetBladePartId(), remoteBlade.Top.Level, BattleResult.Win);
		}
		mBladeSlots[bladeSlot].mWins++;
		
		// update global record.
		mPlayerStats.mNumMatches++;
		mPlayerStats.mNumWins++;
		
		if (MatchManager.Instance.GetCurrentTournament() == null)
		{
			int localTopLevel = localBlade.Top.Level;
			int remoteTopLevel = remoteBlade.Top.Level;
			
			// update metagame score.
			if (burst && localTopLevel <= remoteTopLevel)
			{
				mPlayerStats.mPoints += kPointsPerWin + kPointBonusForBurst;
                AnalyticsManager.Instance.RecordCoinsRecieved(kPointsPerWin + kPointBonusForBurst, "Battle", "Burst Win");

                mLastPointsBonus = kPointBonusForBurst;
			}
			else if (localTopLevel <= remoteTopLevel)
			{
				mPlayerStats.mPoints += kPointsPerWin;
                AnalyticsManager.Instance.RecordCoinsRecieved(kPointsPerWin, "Battle", "Normal Win");
                mLastPointsBonus = 0;
			}
			else
			{
				mPlayerStats.mPoints += kPointsPerBullyWin;
				AnalyticsManager.Instance.RecordCoinsRecieved(kPointsPerBullyWin, "Battle", "Bully Win");
				mLastPointsBonus = 0;
			}
			
			int bullyExpBonus = 0;
			
			// The underdog bonus grows with the opponent's level and doubles for each level of
			// gap. Example: local top 1 and remote top 3 give 200 × 3 × 2² = 2400, so each part
			// gains 4400. Against an equal or lower level the bonus is 0.
			if (remoteTopLevel > localTopLevel)
			{
				bullyExpBonus = (int)(200 * remoteTopLevel * Mathf.Pow(2.0f, remoteTopLevel - localTopLevel));
			}
			
			// update metagame exp.
            mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mTop.ObjectName,
		                  				         BladeManager.BladePartType.TOP,
		                		                 kTopExpPointsPerWin + bullyExpBonus);
		
		    mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mMiddle.ObjectName,
		                		                 BladeManager.BladePartType.MIDDLE,
		                		                 kMiddleExpPointsPerWin + bullyExpBonus);
		
		    mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mBottom.ObjectName,
		                		                 BladeManager.BladePartType.BOTTOM,
		                		                 kBottomExpPointsPerWin + bullyExpBonus);

		    // The display keeps base and bonus apart. mLastExp holds only the top-part base, and
		    // mLastPoints leaves out the burst bonus that mLastPointsBonus holds.
		    mLastExp = kTopExpPointsPerWin;
		    mLastExpBonus = bullyExpBonus;
		
		    mLastPoints = localTopLevel <= remoteTopLevel ? kPointsPerWin : kPointsPerBullyWin;
		}
	}
	
	/// <summary>
	/// Records a spirit-track win against the described opponent. Unlike a player win, it has no
	/// tournament check and no analytics call. It always pays the full win amount (600 on a burst)
	/// and never gives an underdog bonus. It updates mLastPointsBonus but none of the other
	/// last-award fields.
	/// </summary>
	public void AddSpiritWin(int bladeSlot, bool burst, BladeDescription opponent)
	{
		// update per blade record.
		if (burst)
		{
			mBladeSlots[bladeSlot].mBursts++;
			mBladeSlots[bladeSlot].AddBattleRecord(true, opponent.Top, opponent.Middle, opponent.Bottom, opponent.TopLevel, BattleResult.WinBurst);
		}
		else
		{
			mBladeSlots[bladeSlot].AddBattleRecord(true, opponent.Top, opponent.Middle, opponent.Bottom, opponent.TopLevel, BattleResult.Win);
		}
		mBladeSlots[bladeSlot].mWins++;
		
		// update global record.
		mPlayerStats.mNumMatches++;
		mPlayerStats.mNumWins++;
		
		if (burst)
		{
			mPlayerStats.mPoints += kPointsPerWin + kPointBonusForBurst;
			mLastPointsBonus = kPointBonusForBurst;
		}
		else
		{
			mPlayerStats.mPoints += kPointsPerWin;
			mLastPointsBonus = 0;
		}
		
		int bullyBonus = 0;
		
		// update all parts with experience.
		mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mTop.ObjectName,
		                                   BladeManager.BladePartType.TOP,
		                                   kTopExpPointsPerWin + bullyBonus);
		
		mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mMiddle.ObjectName,
		                                   BladeManager.BladePartType.MIDDLE,
		                                   kMiddleExpPointsPerWin + bullyBonus);
		
		mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mBottom.ObjectName,
		                                   BladeManager.BladePartType.BOTTOM,
		                                   kBottomExpPointsPerWin + bullyBonus);
	}

    /// <summary>
    /// Adds one million coins and saves at once without pushing to the server.
    /// </summary>
    public void AddPoints()
    {
        mPlayerStats.mPoints += 1000000;
        SavePlayerData();
    }

	/// <summary>
	/// Mirrors AddPlayerWin for a loss. The counters always update, while the flat loss coins and
	/// experience apply only outside a tournament. A burst loss also increments mLosesByBurst, not
	/// just mLosses.
	/// </summary>
	public void AddPlayerLoss(int bladeSlot, bool burst)
	{
		BeyBlade remoteBlade = BladeManager.Instance.GetRemoteBlade();
		
		// update per blade record.
		if (burst)
		{
			mBladeSlots[bladeSlot].mLosesByBurst++;
			mBladeSlots[bladeSlot].AddBattleRecord(false, remoteBlade.Top.GetBladePartId(), remoteBlade.Middle.GetBladePartId(), remoteBlade.Bottom.GetBladePartId(), remoteBlade.Top.Level, BattleResult.LoseBurst);
		}
		else
		{
			mBladeSlots[bladeSlot].AddBattleRecord(false, remoteBlade.Top.GetBladePartId(), remoteBlade.Middle.GetBladePartId(), remoteBlade.Bottom.GetBladePartId(), remoteBlade.Top.Level, BattleResult.Lose);
		}
		mBladeSlots[bladeSlot].mLosses++;
		
		// update global record.
		mPlayerStats.mNumMatches++;
		mPlayerStats.mNumLosses++;
		
		if (MatchManager.Instance.GetCurrentTournament() == null)
		{
			mPlayerStats.mPoints += kPointsPerLoss;
            AnalyticsManager.Instance.RecordCoinsRecieved(kPointsPerLoss, "Battle", "Loss");

            // update metagame exp.
            mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mTop.ObjectName,
			                                   BladeManager.BladePartType.TOP,
			                                   kTopExpPointsPerLoss);
			
			mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mMiddle.ObjectName,
			                                   BladeManager.BladePartType.MIDDLE,
			                                   kMiddleExpPointsPerLoss);
			
			mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mBottom.ObjectName,
			                                   BladeManager.BladePartType.BOTTOM,
			                                   kBottomExpPointsPerLoss);
			
			mLastExp = kTopExpPointsPerLoss;
			mLastExpBonus = 0;
			
			mLastPoints = kPointsPerLoss;
			mLastPointsBonus = 0;
		}
	}
	
	/// <summary>
	/// A spirit loss always pays kPointsPerLoss and the loss experience, with no analytics call and
	/// no change to the last-award fields.
	/// </summary>
	public void AddSpiritLoss(int bladeSlot, bool burst, BladeDescription opponent)
	{
		// update per blade record.
		if (burst)
		{
			mBladeSlots[bladeSlot].mLosesByBurst++;
			mBladeSlots[bladeSlot].AddBattleRecord(true, opponent.Top, opponent.Middle, opponent.Bottom, opponent.TopLevel, BattleResult.LoseBurst);
		}
		else
		{
			mBladeSlots[bladeSlot].AddBattleRecord(true, opponent.Top, opponent.Middle, opponent.Bottom, opponent.TopLevel, BattleResult.Lose);
		}
		mBladeSlots[bladeSlot].mLosses++;
		
		// update global record.
		mPlayerStats.mNumMatches++;
		mPlayerStats.mNumLosses++;
		
		mPlayerStats.mPoints += kPointsPerLoss;
		
		// update all parts with experience.
		mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mTop.ObjectName,
		                                   BladeManager.BladePartType.TOP,
		                                   kTopExpPointsPerLoss);
		
		mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mMiddle.ObjectName,
		                                   BladeManager.BladePartType.MIDDLE,
		                                   kMiddleExpPointsPerLoss);
		
		mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mBottom.ObjectName,
		                                   BladeManager.BladePartType.BOTTOM,
		                                   kBottomExpPointsPerLoss);
	}
	
	/// <summary>
	/// A draw adds to the slot's draw count and to the global match count. PlayerStats keeps no
	/// separate draw counter.
	/// </summary>
	public void AddPlayerDraw(int bladeSlot)
	{
		BeyBlade remoteBlade = BladeManager.Instance.GetRemoteBlade();
		
		// update per blade record.
		mBladeSlots[bladeSlot].AddBattleRecord(false, remoteBlade.Top.GetBladePartId(), remoteBlade.Middle.GetBladePartId(), remoteBlade.Bottom.GetBladePartId(), remoteBlade.Top.Level, BattleResult.Draw);
		mBladeSlots[bladeSlot].mDraws++;
		
		// update global record.
		mPlayerStats.mNumMatches++;
		
		if (MatchManager.Instance.GetCurrentTournament() == null)
		{
			mPlayerStats.mPoints += kPointsPerDraw;
            AnalyticsManager.Instance.RecordCoinsRecieved(kPointsPerDraw, "Battle", "Draw");

            mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mTop.ObjectName,
			                                   BladeManager.BladePartType.TOP,
			                                   kTopExpPointsPerDraw);
			
			mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mMiddle.ObjectName,
			                                   BladeManager.BladePartType.MIDDLE,
			                                   kMiddleExpPointsPerDraw);
			
			mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mBottom.ObjectName,
			                                   BladeManager.BladePartType.BOTTOM,
			                                   kBottomExpPointsPerDraw);
			
			mLastExp = kTopExpPointsPerDraw;
			mLastExpBonus = 0;
			
			mLastPoints = kPointsPerDraw;
			mLastPointsBonus = 0;
		}
	}
	
	/// <summary>
	/// Same as a player draw but unconditional, with no analytics call and no change to the
	/// last-award fields.
	/// </summary>
	public void AddSpiritDraw(int bladeSlot, BladeDescription opponent)
	{
		// update per blade record.
		mBladeSlots[bladeSlot].AddBattleRecord(true, opponent.Top, opponent.Middle, opponent.Bottom, opponent.TopLevel, BattleResult.Draw);
		mBladeSlots[bladeSlot].mDraws++;
		
		// update global record.
		mPlayerStats.mNumMatches++;
		
		mPlayerStats.mPoints += kPointsPerDraw;
		
		mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mTop.ObjectName,
		                                   BladeManager.BladePartType.TOP,
		                                   kTopExpPointsPerDraw);
		
		mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mMiddle.ObjectName,
		                                   BladeManager.BladePartType.MIDDLE,
		                                   kMiddleExpPointsPerDraw);
		
		mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mBottom.ObjectName,
		                                   BladeManager.BladePartType.BOTTOM,
		                                   kBottomExpPointsPerDraw);
	}

	/// <summary>
	/// Adds a signed amount and floors the total at 0. Example: 100 coins plus an amount of -250
	/// leaves 0, not -150.
	/// </summary>
	public void ModifyPoints(int amount)
	{
		mPlayerStats.mPoints += amount;
		if (mPlayerStats.mPoints < 0)
		{
			mPlayerStats.mPoints = 0;
		}
	}

	public int GetNumPoints()
	{
		return mPlayerStats.mPoints;
	}
		
	/// <summary>
	/// Entry n is the minimum experience for level n + 1. Entry 0 is 0, so level 1 needs nothing.
	/// </summary>
	public static readonly int[] kExpLevels = { 0, 25000, 75000, 175000, 375000, 775000, 1575000, 3175000, 6375000, 12775000 };
	/// <summary>
	/// Counts the thresholds that points has reached, starting from level 1, then caps the result
	/// at 5. Example: 80000 passes 25000 and 75000 but not 175000, giving 3. 1000000 reaches 6 in
	/// the loop and is capped to 5. Negative points stay at level 1.
	/// </summary>
	public static int GetLevelFromExpPoints(int points)
	{
		int level = 1;
		
		for (; level < (kExpLevels.Length) && points >= kExpLevels[level]; ++level);
		
		return Mathf.Min(level, 5); // 5 is max until we release all the blades.
	}
    /// <summary>
    /// Reverse lookup: level 3 returns 75000. level must be between 1 and 10, or the index falls
    /// outside the table.
    /// </summary>
    public static int GetExpAtLevel(int level)
    {
       return kExpLevels[level - 1];
    }

    /// <summary>
    /// Per-level multiplier. GetLevelBonus(5) returns 1.0, with lower levels getting less and
    /// higher levels more. level must be between 1 and 10.
    /// </summary>
    public static readonly float[] kStatLevelMult = {0.48225f, 0.5787f, 0.69444f, 0.83333f, 1.0f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f};
	public static float GetLevelBonus(int level)
	{
		return kStatLevelMult[level - 1];
	}
	
	public static readonly float[] kLevelDiffScaleMultiplier = {1.0f, 1.4f, 1.8f, 2.2f, 2.6f, 3.0f, 3.4f, 3.8f, 4.2f, 4.6f};
	/// <summary>
	/// Turns the part-level gap into a damage multiplier. The top gap counts double, the sum is
	/// divided by 4, and the table is read at that point with interpolation between neighbours.
	/// Example: tops 3 against 1, middles 2 against 1 and bottoms 2 against 1 give (4 + 1 + 1) / 4
	/// = 1.5, so Lerp(1.4, 1.8, 0.5) = 1.6. With the roles swapped the result is 1 / 1.6 = 0.625,
	/// and equal levels give 1.0.
	/// </summary>
	public static float GetLevelDifferenceDamageModifier(BeyBlade attacker, BeyBlade defender)
	{
		float difference = 0.0f;
		
		// Add one for each level difference in each part.  Top level is worth twice as much.
		difference += (attacker.Top.Level - defender.Top.Level) * 2;
		difference += attacker.Middle.Level - defender.Middle.Level;
		difference += attacker.Bottom.Level - defender.Bottom.Level;
		
		difference /= 4f;
		
		bool negative = difference < 0;
		
		difference = Mathf.Abs(difference);
		
		int index = Mathf.FloorToInt(difference);
		
		// stat is the fraction past index. When it is non-zero, index + 1 is read, so the weighted
		// gap must stay below 9 to remain inside the ten-entry table.
		float stat = difference - index;
		
		float modifier;
		
		if (stat == 0)
		{
			modifier = kLevelDiffScaleMultiplier[index];
		}
		else
		{
			modifier = Mathf.Lerp(kLevelDiffScaleMultiplier[index], kLevelDiffScaleMultiplier[index + 1], stat);
		}
		
		if (negative)
		{
			modifier = 1.0f/modifier;
		}
		
		return modifier;
	}

    /// <summary>
    /// Collects the player battles of every slot that carry no tournament name, newest first.
    /// AddBattleRecord tags battles fought during a tournament, so those are left out, and spirit
    /// battles are never included. Timestamps have minute resolution, and List.Sort is unstable, so
    /// battles within the same minute have no defined order.
    /// </summary>
    public List<BladeBattle> GetGlobalBattleHistory()
    {
        List<BladeBattle> ret = new List<BladeBattle>();
        foreach (BladeSlot slot in mBladeSlots)
        {
            if (null == slot.mBattles)
            {
                continue;
            }

            foreach (BladeBattle battle in slot.mBattles)
            {
                if (string.IsNullOrEmpty(battle.TournamentName))
                {
                    ret.Add(battle);
                }
            }
        }

        ret.Sort(delegate (BladeBattle p1, BladeBattle p2) { return -p1.TimeStamp.CompareTo(p2.TimeStamp); });

        return ret;
    }


	/// <summary>
	/// Always returns an object: without a LeagueSlotN record it is a default LeagueSlot. SlotId is
	/// assigned after Load, so the requested id overrides any stored one.
	/// </summary>
	public LeagueSlot LoadLeagueSlot(int slotId)
	{
		SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
		SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("LeagueSlot" + slotId, false);

		LeagueSlot ret = new LeagueSlot();
		if (null != record)
		{
			ret.Load(record);
		}

		ret.SlotId = slotId;
		return ret;
	}

	/// <summary>
	/// Writes the record into the live file, then saves through SavePlayerData. The tournament,
	/// WBBA and promo save methods below follow the same pattern.
	/// </summary>
	public void SaveLeagueSlot(int slotId, LeagueSlot leagueSlot)
	{
		SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
		SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("LeagueSlot" + slotId, true);
		leagueSlot.Save(record);
		SavePlayerData();
	}

	/// <summary>
	/// Returns null when no record of that name exists.
	/// </summary>
	public Tournament LoadTournament(string recordName)
	{
		SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
		SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord(recordName, false);

		return (null == record ? null : new Tournament(record));
	}
	
	public void SaveTournament(string recordName, Tournament tournament)
	{
		SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
		SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord(recordName, true);
		tournament.Save(record);
		SavePlayerData();
	}

	/// <summary>
	/// Unlike LoadTournament, this asks for the record with creation enabled.
	/// </summary>
	public WBBATournamentData LoadWBBATournament(string recordName)
	{
		SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
		SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord(recordName, true);

		return (null == record ? null : new WBBATournamentData(record));
	}
	
	public void SaveWBBATournament(string recordName, WBBATournamentData wbbaTournament)
	{
		SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
		SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord(recordName, true);
		wbbaTournament.Save(record);
		SavePlayerData();
	}

	public void SavePromoContest(string recordName, PromoConstestData contest)
	{
		SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
		SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord(recordName, true);
		contest.Save(record);
		SavePlayerData();
	}

	/// <summary>
	/// Reads from the live file only. Returns null when the record is absent; otherwise
	/// AchievementManager builds the object from the record.
	/// </summary>
	public BaseAchievement LoadAchievement(string recordName)
	{
		SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
		SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord(recordName, false);

		if (record != null)
		{
			return AchievementManager.Instance.LoadAchievement(record);
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Writes only into the in-memory save file. Unlike the other save methods here, it does not
	/// call SavePlayerData.
	/// </summary>
	public void SaveAchievement(string recordName, BaseAchievement achievement)
	{
		SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
		SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord(recordName, true);
		achievement.Save(record);
	}

	/// <summary>
	/// The Values field holds a 32-bit count followed by that many 32-bit enum values, the format
	/// SaveAvailableAchievements writes. Null means there is no record; an existing record always
	/// gives a list, which may be empty.
	/// </summary>
	public List<AchievementManager.AchievementType> LoadAvailableAchievements(string recordName)
	{
		SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
		SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord(recordName, false);

		if (record == null)
		{
			return null;
		}

		SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("Values", true);
		List<AchievementManager.AchievementType> achievementTypes = new List<AchievementManager.AchievementType>();
		using (System.IO.BinaryReader reader = field.BeginStreamRead())
		{
			int count = reader.ReadInt32();
			
			for (int i = 0; i < count; ++i)
			{
				achievementTypes.Add((AchievementManager.AchievementType)reader.ReadInt32());
			}
		}
		return achievementTypes;
	}

	public void SaveAvailableAchievements(string recordName, IList<AchievementManager.AchievementType> achievementTypes)
	{
        SaveAvailableAchievements(SaveLoadManager.Instance.GetSaveLoadFile(), recordName, achievementTypes);
    }

    /// <summary>
    /// Overwrites the Values field of the named record in saveFile. The backup path passes its own
    /// file here instead of the live one.
    /// </summary>
    public void SaveAvailableAchievements(SaveLoadManager.SaveLoadFile saveFile, string recordName, IList<AchievementManager.AchievementType> achievementTypes)
    {
        SaveLoadManager.SaveLoadRecord record = saveFile.GetSaveLoadRecord(recordName, true);
        SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("Values", true);
        System.IO.BinaryWriter writer = field.BeginStreamWrite();
        writer.Write (achievementTypes.Count);

        for (int i = 0; i < achievementTypes.Count; ++i)
        {
            writer.Write((int)achievementTypes[i]);
        }
        field.EndStreamWrite(writer);
    }

    /// <summary>
    /// Seeds a new player from the static tables. It creates one slot per configuration flagged
    /// Unlocked and unlocks that slot's parts in the database, then unlocks the starter arenas and
    /// launchers. The current blade ends on the last starter slot, and through UnlockArena the
    /// current arena ends on the last starter arena.
    /// </summary>
    private void CreateInitalSlots()
	{
		BladeConfiguration[] configurations = BladeManager.Instance.GetBladeConfigurations();
		
		for (int i = 0; i < configurations.Length; ++i)
		{
            if (configurations[i].Unlocked)
            {
                BladeSlot bladeSlot = new BladeSlot(configurations[i].GetTopPartId(), configurations[i].GetMiddlePartId(), configurations[i].GetBottomPartId(), mBladeSlots.Count);
                bladeSlot.AddConfigurationId(configurations[i].Id);
                // As AddBlade does, the new player owns the parts of the blades they start with.
                mBladeDatabase.AddVariant(bladeSlot.mTop);
                mBladeDatabase.AddVariant(bladeSlot.mMiddle);
                mBladeDatabase.AddVariant(bladeSlot.mBottom);
                bladeSlot.mIndex = mBladeSlots.Count;
                mBladeSlots.Add(bladeSlot);
                // As AddBlade does, the added slot becomes the current blade.
                mPlayerStats.mCurrentBlade = bladeSlot.mIndex;
            }
		}
		
		ArenaDesc[] arenaDescs = ArenaManager.Instance.GetArenaDescs();

		for (int i = 0; i < arenaDescs.Length; ++i)
		{
			if (arenaDescs[i].Unlocked)
			{
				UnlockArena(arenaDescs[i].Id);
			}
		}

		List<int> initialIds = LauncherManager.Instance.GetInitialUnlockedIds();

		for(int i = 0; i < initialIds.Count; ++i)
		{
			UnlockLauncher(initialIds[i]);
		}
	}

	/// <summary>
	/// Adds every enabled, purchasable configuration through AddBlade, marked as scanned. Shared
	/// tops merge into existing slots as usual, and the current blade ends on the last blade added.
	/// </summary>
	public void UnlockAll()
    {
        BladeConfiguration[] configurations = BladeManager.Instance.GetBladeConfigurations();
        for (int i = 0; i < configurations.Length; ++i)
        {
            if (configurations[i].IsEnabled && configurations[i].IsPurchasable)
            {
                BladeDescription description = new BladeDescription(configurations[i].GetTopPartId(), configurations[i].GetMiddlePartId(), configurations[i].GetBottomPartId(), 1, 1, 1);
                description.Id = configurations[i].Id;
                AddBlade(description, true);
            }
        }
    }

    /// <summary>
    /// Reads NumSlots records named BladeSlotN and merges them into the starter slots. A loaded
    /// slot that shares a configuration id with existing slots overwrites each of them through
    /// UpdateSlot; otherwise it is appended. Missing records are skipped. Example: a starter slot
    /// holding id 7 and a saved slot with ids 7 and 12 become one slot that lists both.
    /// </summary>
    private void LoadBladeSlots(SaveLoadManager.SaveLoadFile file, int version)
	{
		SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("PlayerData", false);
		
		// if the player has a valid data object
		if (null != record)
		{
			SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("NumSlots", false);
			
			if (field != null)
			{
				int numSlots = field.Integer;
				for (int i = 0; i < numSlots; ++i)
				{
					mStringBuilder.Length = 0;
					mStringBuilder.Append ("BladeSlot");
					mStringBuilder.Append (i.ToString());
					
					SaveLoadManager.SaveLoadRecord bladeRecord = file.GetSaveLoadRecord(mStringBuilder.ToString(), false);
					
					if (bladeRecord != null)
					{
						BladeSlot bladeSlot = new BladeSlot();
						bladeSlot.LoadSlot(bladeRecord, version);
						
						bool found = false;
						
						// Merge into existing slots that share a configuration id.
						for (int j = 0; j < mBladeSlots.Count; ++j)
						{
							// One shared id is enough, and a single loaded slot can merge into
							// several existing slots.
							bool sameConfigurationId = false;
							
							for (int k = 0; k < bladeSlot.mConfigurationIds.Count; ++k)
							{
								if (mBladeSlots[j].mConfigurationIds.Contains(bladeSlot.mConfigurationIds[k]))
								{
									sameConfigurationId = true;
								}
							}
							
							if (sameConfigurationId)
							{
								mBladeSlots[j].UpdateSlot(bladeSlot);
								found = true;
							}
						}
						
						if (!found)
						{
							bladeSlot.mIndex = mBladeSlots.Count;
							mBladeSlots.Add(bladeSlot);
						}
					} 
				}
			}
			
			// Makes every mIndex equal its position after the merges and appends.
			for (int i = 0; i < mBladeSlots.Count; ++i)
			{
				mBladeSlots[i].mIndex = i;
			}
		}
	}
	
	/// <summary>
	/// Writes the slot count to PlayerData and each slot to its BladeSlotN record. Loading reads
	/// only the first NumSlots records, so that count bounds what comes back.
	/// </summary>
	private void SaveBladeSlots(SaveLoadManager.SaveLoadFile file, bool forBackup)
	{
		SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("PlayerData", true);
		
		SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("NumSlots", true);
		
		field.Integer = mBladeSlots.Count;
		
		for (int i = 0; i < mBladeSlots.Count; ++i)
		{
			mStringBuilder.Length = 0;
			mStringBuilder.Append ("BladeSlot");
			mStringBuilder.Append (i.ToString());

			SaveLoadManager.SaveLoadRecord bladeRecord = file.GetSaveLoadRecord(mStringBuilder.ToString(), true);
			mBladeSlots[i].SaveSlot(bladeRecord,forBackup);
		}
	}

	
	/// <summary>
	/// Holds per-part experience, keyed by part name and type rather than variant, and the set of
	/// unlocked part variants. Both lists are searched linearly.
	/// </summary>
	public class PlayerBladeDatabase
	{
		List<BladePartExperience> mPartExperience;
		List<BladePartId> mVariants;
		
		public PlayerBladeDatabase()
		{
			mPartExperience = new List<BladePartExperience>();
			mVariants = new List<BladePartId>();
		}
		
		/// <summary>
		/// PartExp holds a 16-bit count, then for each entry a one-byte UTF-8 length, the name
		/// bytes, a type byte and a 32-bit experience value. Variants holds a 16-bit count, then
		/// the length, name, variant byte and type byte. Names must fit in 255 bytes, and variant
		/// ids and types in one byte each, to read back as written.
		/// </summary>
		public void Save(SaveLoadManager.SaveLoadFile file, bool forBackup)
		{
			SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("BladeDatabase", true);
			SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("PartExp",true);
			
			System.IO.BinaryWriter writer = field.BeginStreamWrite();
			writer.Write((short)mPartExperience.Count);
			
			for (int i = 0; i < mPartExperience.Count; ++i)
			{
				byte[] stringData = System.Text.Encoding.UTF8.GetBytes(mPartExperience[i].mPartName);
				writer.Write((byte)stringData.Length);
				writer.Write(stringData);
				
				writer.Write((byte)mPartExperience[i].mPartType);
				writer.Write(mPartExperience[i].mExperiencePoints);
			}
			field.EndStreamWrite(writer);
			
			field = record.GetSaveLoadField("Variants",true);
			writer = field.BeginStreamWrite();
			
			writer.Write((short)mVariants.Count);
			
			for (int i = 0; i < mVariants.Count; ++i)
			{				
				byte[] stringData = System.Text.Encoding.UTF8.GetBytes(mVariants[i].ObjectName);
				writer.Write((byte)stringData.Length);
				writer.Write(stringData);
				
				writer.Write((byte)mVariants[i].VariantId);
				writer.Write((byte)mVariants[i].PartType);
			}
			field.EndStreamWrite(writer);
		}
		
		/// <summary>
		/// Appends to the in-memory experience list, so loading twice duplicates its entries. Each
		/// saved variant is added once to those Initialize recorded for the starter blades.
		/// </summary>
		public void Load(int version)
		{
			SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
			
			SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("BladeDatabase", false);
			
			if (record != null)
			{
				SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("PartExp",true);
				
				if (field != null)
				{
					// Reads the fields in exactly the order Save writes them.
					System.IO.BinaryReader reader = field.BeginStreamRead();
					int numEntries = reader.ReadInt16();
					
					for (int i = 0; i < numEntries; ++i)
					{
						int stringLength = reader.ReadByte();
						string name = System.Text.Encoding.UTF8.GetString(reader.ReadBytes(stringLength));
						
						BladeManager.BladePartType partType = (BladeManager.BladePartType)reader.ReadByte();
						
						int experience = reader.ReadInt32();
						
						mPartExperience.Add(new BladePartExperience(name, partType, experience));
					}
				}
				
				field = record.GetSaveLoadField("Variants",true);
				
				if (field != null)
				{
					System.IO.BinaryReader reader = field.BeginStreamRead();
					int numEntries = reader.ReadInt16();
					
					for (int i = 0; i < numEntries; ++i)
					{
						int stringLength = reader.ReadByte();
						string name = System.Text.Encoding.UTF8.GetString(reader.ReadBytes(stringLength));
						
						int variant = reader.ReadByte();
						
						BladeManager.BladePartType partType = (BladeManager.BladePartType)reader.ReadByte();
						
						AddVariant(new BladePartId(name, variant, partType));
					}
				}
			}
		}
		
		/// <summary>
		/// Adds to the first entry with the same type and name, or creates a new entry that starts
		/// at points.
		/// </summary>
		public void AddExperiencePoints(string name, BladeManager.BladePartType partType, int points)
		{
			int partExpCount = mPartExperience.Count;
			
			for (int i = 0; i < partExpCount; ++i)
			{
				if (mPartExperience[i].mPartType == partType && mPartExperience[i].mPartName == name)
				{
					mPartExperience[i].AddExperience(points);
					return;
				}
			}
			
			mPartExperience.Add(new BladePartExperience(name, partType, points));
		}
		
		/// <summary>
		/// An unknown part returns 0, which GetLevelFromExpPoints maps to level 1.
		/// </summary>
		public int GetExperiencPoints(string name, BladeManager.BladePartType partType)
		{
			int partExpCount = mPartExperience.Count;
			
			for (int i = 0; i < partExpCount; ++i)
			{
				if (mPartExperience[i].mPartType == partType && mPartExperience[i].mPartName == name)
				{
					return mPartExperience[i].mExperiencePoints;
				}
			}
			
			return 0;
		}
		
		/// <summary>
		/// Adds id unless an entry equal under BladePartId's == operator is already present.
		/// </summary>
		public void AddVariant(BladePartId id)
		{
			int variantCount = mVariants.Count;
			
			for (int i = 0; i < variantCount; ++i)
			{
				if (mVariants[i] == id)
				{
					return;
				}
			}
			
			mVariants.Add (id);
		}
		
		public bool IsVariantUnlocked(BladePartId id)
		{
			int variantCount = mVariants.Count;
			
			for (int i = 0; i < variantCount; ++i)
			{
				if (mVariants[i] == id)
				{
					return true;
				}
			}
			
			return false;
		}
		
		public class BladePartExperience
		{
			public string mPartName;
			public BladeManager.BladePartType mPartType;
			public int mExperiencePoints;
			
			public BladePartExperience(string name, BladeManager.BladePartType partType, int points)
			{
				mPartName = name;
				mExperiencePoints = points;
				mPartType = partType;
			}
			
			public void AddExperience(int points)
			{
				mExperiencePoints += points;
			}
		}	
	}
	
	/// <summary>
	/// Plain holder of the player's persistent settings and counters. -1 marks an unset value for
	/// the current blade and arena, the name tumblers, the suffix, the tournament round, the
	/// profile icon and the WBBA rank. Load overwrites a field only when its saved field exists, so
	/// these defaults survive in older saves.
	/// </summary>
	public class PlayerStats
	{
		public int mCurrentBlade = -1;
		public int mCurrentArena = -1;

		public string mUserName = string.Empty;
        
        public int mNameTumbler1 = -1;
        public int mNameTumbler2 = -1;
        public int mNameSuffix = -1;
        public string mUserToken = string.Empty;
        public string mRandomId = string.Empty;

		public int mPoints;
		
		public int mNumMatches;
		public int mNumWins;
		public int mNumLosses;
		
		public int mNumTutorialState;

		public bool mMusicEnabled = true;
		public bool mSFXEnabled = true;
		public bool mPushNotificationsEnabled;

		public int mLauncherId = 20003;
		public List<int> mUnlockedLaunchers;
		public List<int> mUnlockedAccessories;
		
		public bool mNewStoreItemsViewed;
		public bool mStoreSoldOut;
		
		public bool mAttackTraining;
		public bool mStaminaTraining;
		public bool mDefenseTraining;
		public bool mBalanceTraining;
		
		public int mNumTournamentRound = -1;

		public bool mUsedAvatarTrack;
		public bool mUsedMultiplayer;

		public bool mNotifiedTournament = true;

        public DateTime mLastMessage;
		
		public int mCurrentAchievementTier;

		public int mBeymasterPoints;
		public List<Friend> mFriends = new List<Friend>();

		public ProfileRegion mProfileRegion;
		public int mProfileIcon = -1;
		public Color mProfileIconColor;
		public bool mAcceptsInvites = true;

		/// <summary>
		/// Starts with a default set. Load adds the saved ids to it instead of replacing it.
		/// </summary>
		public List<int> mUnlockedPlayerIcons = new List<int>() { 1, 2, 3, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24 };

		public string mTransferCode = string.Empty;

		public bool mTimeUnlocked;

		public List<string> mLoadedVideos = new List<string>();
		public List<string> mWatchedVideos = new List<string>();
		public bool mNewVideosAvailable = false;
		public DateTime mLastVideoSync;
		public bool mHasActiveWBBATournament = false;
		public WBBATournamentData mCurrentWBBATournament;
		public bool mAgeGateLocked = false;
		public DateTime mAgeGateUnlockDate;

		public DateTime mLastServerTime;
		public bool mHasUnlockedRCButton = false;

		public string mKnownDevices = string.Empty;

		public int mCurrWBBARank = -1;

		public PlayerStats ()
		{
		}


		/// <summary>
		/// Writes one field per value into the PlayerStats record. A backup leaves out the name,
		/// tumblers, suffix, token and random id, the profile fields, TimeUnlocked3, the transfer
		/// code, friends and known devices. Lists go into numbered fields such as LauncherId0 and
		/// LauncherId1, which Load reads until the first missing index.
		/// </summary>
		public void Save(SaveLoadManager.SaveLoadFile file, bool forBackup)
		{
			SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("PlayerStats", true);
			
			SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("Points", true);
			
			field.Integer = mPoints;
			
			field = record.GetSaveLoadField("NumMatches", true);
			
			field.Integer = mNumMatches;
			
			field = record.GetSaveLoadField("NumWins", true);
			
			field.Integer = mNumWins;
			
			field = record.GetSaveLoadField("NumLosses", true);
			
			field.Integer = mNumLosses;
			
			field = record.GetSaveLoadField("NumTutorialState", true);
			
			field.Integer = mNumTutorialState;
			
			field = record.GetSaveLoadField("NumTournamentRound", true);
			
			field.Integer = mNumTournamentRound;
			
			field = record.GetSaveLoadField("MusicEnabled", true);
			
			field.Boolean = mMusicEnabled;
			
			field = record.GetSaveLoadField("SFXEnabled", true);
			
			field.Boolean = mSFXEnabled;

			field = record.GetSaveLoadField("PushNotificationsEnabled", true);

			field.Boolean = mPushNotificationsEnabled;
			
			field = record.GetSaveLoadField("NewStoreItemsViewed", true);
			
			field.Boolean = mNewStoreItemsViewed;
			
			field = record.GetSaveLoadField("StoreSoldOut", true);
			
			field.Boolean = mStoreSoldOut;
			
			field = record.GetSaveLoadField("CurrentBlade", true);
			
			field.Integer = mCurrentBlade;
			
			field = record.GetSaveLoadField("CurrentArena", true);
			
			field.Integer = mCurrentArena;
			
			if (!forBackup)
			{
				field = record.GetSaveLoadField("UserName", true);
				
				field.String = mUserName;
                
                field = record.GetSaveLoadField("NameTumbler1", true);
                field.Integer = mNameTumbler1;
                field = record.GetSaveLoadField("NameTumbler2", true);
                field.Integer = mNameTumbler2;
                field = record.GetSaveLoadField("NameSuffix", true);
                field.Integer = mNameSuffix;
                field = record.GetSaveLoadField("UserToken", true);
                field.String = mUserToken;
                field = record.GetSaveLoadField("RandomId", true);
                field.String = mRandomId; 
			}

			field = record.GetSaveLoadField("CurrentLauncher", true);
			
			field.Integer = mLauncherId;
			
			field = record.GetSaveLoadField("AttackTraining", true);
			
			field.Boolean = mAttackTraining;
			
			field = record.GetSaveLoadField("StaminaTraining", true);
			
			field.Boolean = mStaminaTraining;
			
			field = record.GetSaveLoadField("DefenseTraining", true);
			
			field.Boolean = mDefenseTraining;
			
			field = record.GetSaveLoadField("BalanceTraining", true);
			
			field.Boolean = mBalanceTraining;
			
			field = record.GetSaveLoadField("UsedAvatarTrack", true);
			
			field.Boolean = mUsedAvatarTrack;
			
			field = record.GetSaveLoadField("UsedMultiplayer", true);
			
			field.Boolean = mUsedMultiplayer;
			
			field = record.GetSaveLoadField("NotifiedTournament", true);
			
			field.Boolean = mNotifiedTournament;

            field = record.GetSaveLoadField("LastMessage", true);

            // Stored as raw ticks. Load rebuilds it with new DateTime(ticks), whose Kind is
            // Unspecified.
            field.Long = mLastMessage.Ticks;
			
			field = record.GetSaveLoadField("CurrentAchievementTier", true);
			
			field.Integer = mCurrentAchievementTier;

			field = record.GetSaveLoadField("BeymasterPoints", true);

			field.Integer = mBeymasterPoints;

			if (!forBackup)
			{
				field = record.GetSaveLoadField("ProfileRegion", true);
				
				field.Integer = (int)mProfileRegion;
				
				field = record.GetSaveLoadField("ProfileIcon", true);
				
				field.Integer = mProfileIcon;
				
				field = record.GetSaveLoadField("ProfileIconColor", true);
				
				field.Color = mProfileIconColor;

				field = record.GetSaveLoadField("AcceptsInvites", true);

				field.Boolean = mAcceptsInvites;

				field = record.GetSaveLoadField("TimeUnlocked3", true);

				field.Boolean = mTimeUnlocked;

				field = record.GetSaveLoadField("TransferCode", true);

				field.String = mTransferCode;
			}


			if (!forBackup)
			{
				// Friends are written as one stream by Friend.WriteFriends, and Load replaces
				// mFriends with the result of Friend.ReadFriends.
				field = record.GetSaveLoadField("Friends", true);
				System.IO.BinaryWriter writer = field.BeginStreamWrite();
				Friend.WriteFriends(mFriends, writer);
				field.EndStreamWrite(writer);
			}

			if (null != mUnlockedLaunchers)
			{
				for (int i = 0; i < mUnlockedLaunchers.Count; ++i)
				{	
					field = record.GetSaveLoadField("LauncherId" + i, true);
					field.Integer = mUnlockedLaunchers[i];
				}
			}

			if (null != mUnlockedAccessories)
			{
				for (int i = 0; i < mUnlockedAccessories.Count; ++i)
				{	
					field = record.GetSaveLoadField("AccessoryId" + i, true);
					field.Integer = mUnlockedAccessories[i];
				}
			}

			if (null != mUnlockedPlayerIcons)
			{
				for (int i = 0; i < mUnlockedPlayerIcons.Count; ++i)
				{
					field = record.GetSaveLoadField("UnlockedPlayerIconId" + i, true);
					field.Integer = mUnlockedPlayerIcons[i];
				}
			}

			if (null != mLoadedVideos)
			{
				for (int i = 0; i < mLoadedVideos.Count; ++i)
				{
					field = record.GetSaveLoadField("LoadedVideo" + i, true);
					field.String = mLoadedVideos[i];
				}
			}

			if (null != mWatchedVideos)
			{
				for (int i = 0; i < mWatchedVideos.Count; ++i)
				{
					field = record.GetSaveLoadField("WatchedVideo" + i, true);
					field.String = mWatchedVideos[i];
				}
			}
			field = record.GetSaveLoadField("NewVideosAvailable", true);
			field.Boolean = mNewVideosAvailable;
			field = record.GetSaveLoadField("LastVideoSync", true);
			field.Date = mLastVideoSync;
			field = record.GetSaveLoadField("HasActiveWBBATournament", true);
			field.Boolean = mHasActiveWBBATournament;
			field = record.GetSaveLoadField("WBBARanking", true);
			field.Integer = mCurrWBBARank;
			field = record.GetSaveLoadField("AgeGateLocked", true);
			field.Boolean = mAgeGateLocked;
			field = record.GetSaveLoadField("AgeGateUnlockDate", true);
			field.Date = mAgeGateUnlockDate;
			field = record.GetSaveLoadField("LastServerTime", true);
			field.Date = mLastServerTime;


			field = record.GetSaveLoadField("HasUnlockedRCButton", true);
			field.Boolean = mHasUnlockedRCButton;

			if (!forBackup)
			{
				field = record.GetSaveLoadField("KnownDevices", true);
				field.String = mKnownDevices;
			}
        }

		/// <summary>
		/// Overwrites each value only when its field exists. The id and video lists are merged into
		/// the current lists without duplicates, while friends are replaced whole. It reads from
		/// the live save file, not from a file passed in.
		/// </summary>
		public void Load(int version)
		{
			SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
			
			SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("PlayerStats", false);
			
			if (record != null)
			{
				SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("Points", false);
				
				if (field != null)
				{
					mPoints = field.Integer;
                }
				
				field = record.GetSaveLoadField("NumMatches", false);
				
				if (field != null)
				{
					mNumMatches = field.Integer;
				}

				field = record.GetSaveLoadField("NumWins", false);
				
				if (field != null)
				{
					mNumWins = field.Integer;
				}

				field = record.GetSaveLoadField("NumLosses", false);
				
				if (field != null)
				{
					mNumLosses = field.Integer;
				}
				
				field = record.GetSaveLoadField("NumTutorialState", false);
				
				if (field != null)
				{
					mNumTutorialState = field.Integer;
				}

				field = record.GetSaveLoadField("NumTournamentRound", false);
				
				if (field != null)
				{
					mNumTournamentRound = field.Integer;
				}
				
				field = record.GetSaveLoadField("MusicEnabled", false);
				
				if (field != null)
				{
					mMusicEnabled = field.Boolean;
				}
				
				field = record.GetSaveLoadField("SFXEnabled", false);
				
				if (field != null)
				{
					mSFXEnabled = field.Boolean;
				}

				field = record.GetSaveLoadField("PushNotificationsEnabled", false);

				if (field != null)
				{
					mPushNotificationsEnabled = field.Boolean;
				}

				field = record.GetSaveLoadField("NewStoreItemsViewed", false);
				
				if (field != null)
				{
					mNewStoreItemsViewed = field.Boolean;
				}
				
				field = record.GetSaveLoadField("StoreSoldOut", false);
				
				if (field != null)
				{
					mStoreSoldOut = field.Boolean;
				}
				
				field = record.GetSaveLoadField("CurrentBlade", false);
				
				if (field != null)
				{
					mCurrentBlade = field.Integer;
				}
				
				field = record.GetSaveLoadField("CurrentArena", false);
				
				if (field != null)
				{
					mCurrentArena = field.Integer;
				}
				
				field = record.GetSaveLoadField("UserName", false);
				
				if (field != null)
				{
					mUserName = field.String;
				}
                
                field = record.GetSaveLoadField("NameTumbler1", false);
                if (field != null)
                {
                    mNameTumbler1 = field.Integer;
                }
                
                field = record.GetSaveLoadField("NameTumbler2", false);
                if (field != null)
                {
                    mNameTumbler2 = field.Integer;
                }
                
                field = record.GetSaveLoadField("NameSuffix", false);
                if (field != null)
                {
                    mNameSuffix = field.Integer;
                }
                
                field = record.GetSaveLoadField("UserToken", false);
                if (field != null)
                {
                    mUserToken = field.String;
                }
                
                field = record.GetSaveLoadField("RandomId", false);
                if (field != null)
                {
                    mRandomId = field.String;
                }
				
				field = record.GetSaveLoadField("CurrentLauncher", false);
				
				if (field != null)
				{
					mLauncherId = field.Integer;
				}
				
				field = record.GetSaveLoadField("AttackTraining", false);
				
				if (field != null)
				{
					mAttackTraining = field.Boolean;
				}
				
				field = record.GetSaveLoadField("StaminaTraining", false);
				
				if (field != null)
				{
					mStaminaTraining = field.Boolean;
				}
				
				field = record.GetSaveLoadField("DefenseTraining", false);
				
				if (field != null)
				{
					mDefenseTraining = field.Boolean;
				}
				
				field = record.GetSaveLoadField("BalanceTraining", false);
				
				if (field != null)
				{
					mBalanceTraining = field.Boolean;
				}

				field = record.GetSaveLoadField("UsedAvatarTrack", false);
				
				if (field != null)
				{
					mUsedAvatarTrack = field.Boolean;
				}
				
				field = record.GetSaveLoadField("UsedMultiplayer", false);
				
				if (field != null)
				{
					mUsedMultiplayer = field.Boolean;
				}

				field = record.GetSaveLoadField("NotifiedTournament", false);
				
				if (field != null)
				{
					mNotifiedTournament = field.Boolean;
				}

                field = record.GetSaveLoadField("LastMessage", false);

                if (field != null)
                {
                    mLastMessage = new DateTime(field.Long);
                }
                else
                {
                    // A save without LastMessage starts from the current UTC time instead of the
                    // DateTime default.
                    mLastMessage = DateTime.UtcNow;
                }
				
				field = record.GetSaveLoadField("CurrentAchievementTier", false);
				
				if (field != null)
				{
					mCurrentAchievementTier = field.Integer;
				}

				field = record.GetSaveLoadField("BeymasterPoints", false);

				if (field != null)
				{
					mBeymasterPoints = field.Integer;
				}

				field = record.GetSaveLoadField("ProfileRegion", false);
				
				if (field != null)
				{
					mProfileRegion = (ProfileRegion)field.Integer;
				}
				
				field = record.GetSaveLoadField("ProfileIcon", false);
				
				if (field != null)
				{
					mProfileIcon = field.Integer;
				}
				
				field = record.GetSaveLoadField("ProfileIconColor", false);
				
				if (field != null)
				{
					mProfileIconColor = field.Color;
				}

				field = record.GetSaveLoadField("AcceptsInvites", false);
				
				if (field != null)
				{
					mAcceptsInvites = field.Boolean;
				}

				field = record.GetSaveLoadField("TimeUnlocked3", false);

				if (field != null)
				{
					mTimeUnlocked = field.Boolean;
				}

				field = record.GetSaveLoadField("TransferCode", false);

				if (field != null)
				{
					mTransferCode = field.String;
				}

				field = record.GetSaveLoadField("Friends", false);
				
				if (field != null)
				{
					System.IO.BinaryReader reader = field.BeginStreamRead();
					mFriends = Friend.ReadFriends(reader);
				}

				if (null == mUnlockedLaunchers)
				{
					mUnlockedLaunchers = new List<int>();
				}

				// Reads LauncherId0, LauncherId1 and so on until the first missing index, so a gap
				// ends the list.
				int j = 0;
				field = record.GetSaveLoadField("LauncherId" + j, false);
				while (field != null)
				{
					if (!mUnlockedLaunchers.Contains(field.Integer))
					{
						mUnlockedLaunchers.Add(field.Integer);
					}
					++j;
					field = record.GetSaveLoadField("LauncherId" + j, false);
				}

				if (null == mUnlockedAccessories)
				{
					mUnlockedAccessories = new List<int>();
				}
				
				j = 0;
				field = record.GetSaveLoadField("AccessoryId" + j, false);
				while (field != null)
				{
					if (!mUnlockedAccessories.Contains(field.Integer))
					{
						mUnlockedAccessories.Add(field.Integer);
					}
					++j;
					field = record.GetSaveLoadField("AccessoryId" + j, false);
				}

				j = 0;
				// Saved icon ids are added to the default list, so the defaults remain even when
				// the save does not contain them.
				field = record.GetSaveLoadField("UnlockedPlayerIconId" + j, false);
				while (field != null)
				{
					if (!mUnlockedPlayerIcons.Contains(field.Integer))
					{
						mUnlockedPlayerIcons.Add(field.Integer);
					}
					++j;
					field = record.GetSaveLoadField("UnlockedPlayerIconId" + j, false);
				}

				if (null == mUnlockedAccessories) // must not be null;
				{
					mUnlockedAccessories = new List<int>();
				}

				j = 0;
				field = record.GetSaveLoadField("LoadedVideo" + j, false);
				while (field != null)
				{
					if (!mLoadedVideos.Contains(field.String))
					{
						mLoadedVideos.Add(field.String);
					}
					++j;
					field = record.GetSaveLoadField("LoadedVideo" + j, false);
				}


				j = 0;
				field = record.GetSaveLoadField("WatchedVideo" + j, false);
				while (field != null)
				{
					if (!mWatchedVideos.Contains(field.String))
					{
						mWatchedVideos.Add(field.String);
					}
					++j;
					field = record.GetSaveLoadField("WatchedVideo" + j, false);
				}

				field = record.GetSaveLoadField("NewVideosAvailable", false);
				if (field != null)
				{
					mNewVideosAvailable = field.Boolean;
				}
				field = record.GetSaveLoadField("LastVideoSync", false);
				if (field != null)
				{
					mLastVideoSync = field.Date;
				}
				field = record.GetSaveLoadField("HasActiveWBBATournament", false);
				if (field != null)
				{
					mHasActiveWBBATournament = field.Boolean;
				}
				field = record.GetSaveLoadField("WBBARanking", false);
				if (field != null)
				{
					mCurrWBBARank = field.Integer;
				}
				field = record.GetSaveLoadField("AgeGateLocked", false);
				if (field != null)
				{
					mAgeGateLocked = field.Boolean;
				}
				field = record.GetSaveLoadField("AgeGateUnlockDate", false);
				if (field != null)
				{
					mAgeGateUnlockDate = field.Date;
				}
				field = record.GetSaveLoadField("LastServerTime", false);
				if (field != null)
				{
					mLastServerTime = field.Date;
				}

				field = record.GetSaveLoadField("HasUnlockedRCButton", false);
				if (field != null)
				{
					mHasUnlockedRCButton = field.Boolean;
				}

				field = record.GetSaveLoadField("KnownDevices", false);
				if (field != null)
				{
					mKnownDevices = field.String;
				}
            }
		}
	}
	
	/// <summary>
	/// A compact record of one match: own middle and bottom names, the opponent's parts, both top
	/// levels packed into one byte, the result, a four-byte minute-resolution timestamp, and
	/// optional opponent and tournament names.
	/// </summary>
	public class BladeBattle
	{
		string mMiddle;
		string mBottom;
		
		BladePartId mOpponentTop;
		BladePartId mOpponentMiddle;
		BladePartId mOpponentBottom;

		byte mLevels;
		byte mResult;
		
		byte mYearMonth;
		byte mDay;
		byte mHour;
		byte mMinute;

		string mOpponentName;
		string mTournamentName;

		public BladeBattle(System.IO.BinaryReader reader, int version, BladeSlot slot)
		{
			Load (reader, version);
			Slot = slot;
		}

		public BladeBattle(string middleId, string bottomId, int level, BladePartId opponentTopId, BladePartId opponentMiddleId, BladePartId opponentBottomId, int opponentLevel, int result, DateTime time, BladeSlot slot, string opponentName = "", string tournamentName = "")
		{
			mMiddle = middleId;
			mBottom = bottomId;
			
			mOpponentTop = opponentTopId;
			mOpponentMiddle = opponentMiddleId;
			mOpponentBottom = opponentBottomId;

			// The own level goes in the high nibble and the opponent level in the low one, so each
			// must be between 0 and 15. Example: level 3 against level 2 gives 0x32, which Level
			// and OpponentLevel read back.
			mLevels = (byte)((level << 4) | opponentLevel);
			mResult = (byte)result;

			// The year offset from 2016 goes in the high nibble and the month in the low one, and
			// seconds are dropped. Example: March 2018 gives (2 << 4) | 3 = 35. Offsets from 0 to
			// 15 fit.
			mYearMonth = (byte)(((time.Year - 2016) << 4) | time.Month);
			mDay = (byte)time.Day;
			mHour = (byte)time.Hour;
			mMinute = (byte)time.Minute;

			mTournamentName = tournamentName;
			mOpponentName = opponentName;
			Slot = slot;
		}
					
		public string Middle
		{
			get { return mMiddle; }
		}

		public string Bottom
		{
			get { return mBottom; }
		}

		public int Level
		{
			get { return (mLevels & 0xf0) >> 4; }
		}

		public BladePartId OpponentTop
		{
			get { return mOpponentTop; }
		}
		
		public BladePartId OpponentMiddle
		{
			get { return mOpponentMiddle; }
		}
		
		public BladePartId OpponentBottom
		{
			get { return mOpponentBottom; }
		}

		public int OpponentLevel
		{
			get { return mLevels & 0xf; }
		}

		public int Result
		{
			get { return mResult; }
		}

        public string OpponentName
        {
            get { return mOpponentName; }
        }
        
		public string TournamentName
		{
			get { return mTournamentName; }
		}

		public DateTime TimeStamp
		{
			get { return new DateTime(((mYearMonth & 0xf0) >> 4) + 2016, mYearMonth & 0xf, mDay, mHour, mMinute, 0); }
		}

		public BladeSlot Slot { get; set; }

		/// <summary>
		/// The field order must match Load, including the tournament name before the opponent name
		/// at the end.
		/// </summary>
		public void Save(System.IO.BinaryWriter writer)
		{
			Utility.WriteString(writer, mMiddle);
			Utility.WriteString(writer, mBottom);
			Utility.WriteString(writer, mOpponentTop.ObjectName);
			writer.Write((byte)mOpponentTop.VariantId);
			Utility.WriteString(writer, mOpponentMiddle.ObjectName);
			writer.Write((byte)mOpponentMiddle.VariantId);
			Utility.WriteString(writer, mOpponentBottom.ObjectName);
			writer.Write((byte)mOpponentBottom.VariantId);
			writer.Write(mLevels);
			writer.Write(mResult);
			writer.Write(mYearMonth);
			writer.Write(mDay);
			writer.Write(mHour);
			writer.Write(mMinute);
			Utility.WriteString(writer, mTournamentName);
			Utility.WriteString(writer, mOpponentName);
		}

		/// <summary>
		/// version is the save's compatibility version. At 0 the trailing names are not present in
		/// the stream, so they are set to empty.
		/// </summary>
		public void Load(System.IO.BinaryReader reader, int version)
		{
			mMiddle = Utility.ReadString(reader);
			mBottom = Utility.ReadString(reader);
			mOpponentTop = new BladePartId(Utility.ReadString(reader), reader.ReadByte(), BladeManager.BladePartType.TOP);
			mOpponentMiddle = new BladePartId(Utility.ReadString(reader), reader.ReadByte(), BladeManager.BladePartType.MIDDLE);
			mOpponentBottom = new BladePartId(Utility.ReadString(reader), reader.ReadByte(), BladeManager.BladePartType.BOTTOM);
			mLevels = reader.ReadByte();
			mResult = reader.ReadByte();
			mYearMonth = reader.ReadByte();
			mDay = reader.ReadByte();
			mHour = reader.ReadByte();
			mMinute = reader.ReadByte();
            
            //for backwards compatibility
            if (version >= 1)
			{
				mTournamentName = Utility.ReadString(reader);
                mOpponentName = Utility.ReadString(reader);
            }
            else
            {
				mTournamentName = string.Empty;
                mOpponentName = string.Empty;
            }
        }
	}

	/// <summary>
	/// One owned blade: its current parts, the configuration ids it stands for, its upload and
	/// avatar-track state, win and loss counters, and two newest-first battle lists.
	/// </summary>
	public class BladeSlot
	{
		public List<int> mConfigurationIds;
		
		public BladePartId mTop;
		public BladePartId mMiddle;
		public BladePartId mBottom;
		
		public bool mUploaded;
		public int mServerId;

		/// <summary>
		/// Measured in seconds; BeginAvatarTrack adds it to the start time.
		/// </summary>
		public int mAvatarTrackDuration = 60 * 60 * 4; // default to 4 hours

		public bool mTrackActive;
		public DateTime mTrackStart;
		public DateTime mTrackEnd;

		public int mWins;
		public int mLosses;
		public int mDraws;
		public int mBursts;
		public int mLosesByBurst;

		/// <summary>
		/// Newest first, with at most 25 entries each. A list stays null until the first record, or
		/// until a load with a non-zero count.
		/// </summary>
		public List<BladeBattle> mBattles;
		public List<BladeBattle> mSpiritBattles;

		public bool mWasScanned;
		
		/// <summary>
		/// Position in mBladeSlots. The manager sets it, not the constructor.
		/// </summary>
		public int mIndex;
		
		public BladeSlot()
		{
			mConfigurationIds = new List<int>();
		}

		public BladeSlot(BladePartId top, BladePartId middle, BladePartId bottom, int index)
		{
			mTop = top;
			mMiddle = middle;
			mBottom = bottom;
			mConfigurationIds = new List<int>();
		}

		public void AddConfigurationId(int id)
		{	
			if (!mConfigurationIds.Contains(id))
			{
				mConfigurationIds.Add(id);
			}
		}
		
		/// <summary>
		/// Starts the track at the current local time and ends it mAvatarTrackDuration seconds
		/// later. With the default duration it ends four hours after the start. Passing false for
		/// activate sets the times without marking the track active.
		/// </summary>
		public void BeginAvatarTrack( bool activate = true )
		{
			mTrackStart = DateTime.Now;
			mTrackEnd = mTrackStart + new TimeSpan(0, 0, mAvatarTrackDuration);
			mTrackActive = activate;
		}
		
		public void CompleteAvatarTrack()
		{
			mTrackActive = false;
		}

		/// <summary>
		/// Copies parts, upload state, track times, counters, the scan flag and the battle lists
		/// from source, and takes the union of the configuration ids. Afterwards both slots share
		/// the same battle lists by reference. mIndex and mAvatarTrackDuration keep this slot's
		/// values.
		/// </summary>
		public void UpdateSlot(BladeSlot source)
		{
			mTop = source.mTop;
			mMiddle = source.mMiddle;
			mBottom = source.mBottom;
			
			mUploaded = source.mUploaded;
			mServerId = source.mServerId;
			
			mTrackActive = source.mTrackActive;
			mTrackStart = source.mTrackStart;
			mTrackEnd = source.mTrackEnd;
			
			mWins = source.mWins;
			mLosses = source.mLosses;
			mDraws = source.mDraws;
			mBursts = source.mBursts;
			mLosesByBurst = source.mLosesByBurst;

			mBattles = source.mBattles;
			mSpiritBattles = source.mSpiritBattles;

			mWasScanned = source.mWasScanned;

			for (int i = 0; i < source.mConfigurationIds.Count; ++i)
			{
				if (!mConfigurationIds.Contains(source.mConfigurationIds[i]))
				{
					mConfigurationIds.Add(source.mConfigurationIds[i]);
				}
			}
        }

        /// <summary>
        /// First removes the old Id fields, continuing while a field exists or i is at most the new
        /// count, then writes the ids from index 0. Example: with three old ids and one new id, it
        /// removes Id0 to Id2, stops at Id3, then writes Id0. A backup leaves out both battle
        /// lists.
        /// </summary>
        public void SaveSlot(SaveLoadManager.SaveLoadRecord record, bool forBackup)
		{
			int i = 0;
			SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("Id" + i, false);
			
			while (field != null || i <= mConfigurationIds.Count)
			{
				record.RemoveSaveLoadField("Id" + i);
				++i;
				field = record.GetSaveLoadField("Id" + i, false);
			}

			for (i = 0; i < mConfigurationIds.Count; ++i)
			{
				field = record.GetSaveLoadField("Id" + i, true);
				field.Integer = mConfigurationIds[i];
			}
			
			field = record.GetSaveLoadField("Uploaded", true);
			field.Boolean = mUploaded;
			
			field = record.GetSaveLoadField("ServerId", true);
			field.Integer = mServerId;
			
			field = record.GetSaveLoadField("TrackActive", true);
			field.Boolean = mTrackActive;
			
			field = record.GetSaveLoadField("TrackStart", true);
			field.Date = mTrackStart;
			
			field = record.GetSaveLoadField("TrackEnd", true);
			field.Date = mTrackEnd;
			
			field = record.GetSaveLoadField("Top", true);
			field.String = mTop.ObjectName;
			
			field = record.GetSaveLoadField("TopV", true);
			field.Integer = mTop.VariantId;
			
			field = record.GetSaveLoadField("Middle", true);
			field.String = mMiddle.ObjectName;
			
			field = record.GetSaveLoadField("MiddleV", true);
			field.Integer = mMiddle.VariantId;
			
			field = record.GetSaveLoadField("Bottom", true);
			field.String = mBottom.ObjectName;
			
			field = record.GetSaveLoadField("BottomV", true);
			field.Integer = mBottom.VariantId;
			
			field = record.GetSaveLoadField("Wins", true);
			field.Integer = mWins;
			
			field = record.GetSaveLoadField("Losses", true);
			field.Integer = mLosses;

			field = record.GetSaveLoadField("Draws", true);
			field.Integer = mDraws;

			field = record.GetSaveLoadField("Bursts", true);
			field.Integer = mBursts;

			field = record.GetSaveLoadField("LosesByBurst", true);
			field.Integer = mLosesByBurst;
			
			field = record.GetSaveLoadField("WasScanned", true);
			field.Boolean = mWasScanned;

			if (!forBackup)
			{
				SaveLoadManager.SaveLoadField battlesField = record.GetSaveLoadField("BattleRecords", true);
				
				System.IO.BinaryWriter writer = battlesField.BeginStreamWrite();
				
				// The count is stored in one byte. AddBattleRecord keeps each list at 25 entries
				// or fewer.
				if (mBattles != null && mBattles.Count > 0)
				{
					writer.Write((byte)mBattles.Count);
					for (i = 0; i < mBattles.Count; ++i)
					{
						mBattles[i].Save(writer);
					}
				}
				else
				{
					writer.Write((byte)0);
				}
				
				battlesField.EndStreamWrite(writer);
				
				battlesField = record.GetSaveLoadField("SpiritBattleRecords", true);
				
				writer = battlesField.BeginStreamWrite();
				
				if (mSpiritBattles != null && mSpiritBattles.Count > 0)
				{
					writer.Write((byte)mSpiritBattles.Count);
					for (i = 0; i < mSpiritBattles.Count; ++i)
					{
						mSpiritBattles[i].Save(writer);
					}
				}
				else
				{
					writer.Write((byte)0);
				}
				
				battlesField.EndStreamWrite(writer);
			}
        }

		/// <summary>
		/// Appends configuration ids until the first missing Id index. The top, middle and bottom
		/// names and variants are read without null checks, so the record must hold all six fields.
		/// Each battle list is created only for a non-zero count and otherwise stays null.
		/// </summary>
		public void LoadSlot(SaveLoadManager.SaveLoadRecord record, int version)
		{
			int i = 0;
			SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("Id" + i, false);
			
			while (field != null)
			{
				mConfigurationIds.Add(field.Integer);
				++i;
				field = record.GetSaveLoadField("Id" + i, false);
			}
			
			field = record.GetSaveLoadField("Uploaded", false);
			
			if (null != field)
			{
				mUploaded = field.Boolean;
			}
			
			field = record.GetSaveLoadField("ServerId", false);
			
			if (null != field)
			{
				mServerId = field.Integer;
			}
			
			field = record.GetSaveLoadField("TrackActive", false);
			
			if (null != field)
			{
				mTrackActive = field.Boolean;
			}
			
			field = record.GetSaveLoadField("TrackStart", false);
			
			if (null != field)
			{
				mTrackStart = field.Date;
			}
			
			field = record.GetSaveLoadField("TrackEnd", false);
			
			if (null != field)
			{
				mTrackEnd = field.Date;
			}		
			
			mTop = new BladePartId(record.GetSaveLoadField("Top", false).String,
			                       record.GetSaveLoadField("TopV", false).Integer,
			                       BladeManager.BladePartType.TOP);
			
			mMiddle = new BladePartId(record.GetSaveLoadField("Middle", false).String,
			                          record.GetSaveLoadField("MiddleV", false).Integer,
			                          BladeManager.BladePartType.MIDDLE);
			
			mBottom = new BladePartId(record.GetSaveLoadField("Bottom", false).String,
			                          record.GetSaveLoadField("BottomV", false).Integer,
			                          BladeManager.BladePartType.BOTTOM);
			
			field = record.GetSaveLoadField("Wins", false);
			
			if (null != field)
			{
				mWins = field.Integer;
			}

			field = record.GetSaveLoadField("Losses", false);
			
			if (null != field)
			{
				mLosses = field.Integer;
			}

			field = record.GetSaveLoadField("Draws", false);
			
			if (null != field)
			{
				mDraws = field.Integer;
			}

			field = record.GetSaveLoadField("Bursts", false);
			
			if (null != field)
			{
				mBursts = field.Integer;
			}

			field = record.GetSaveLoadField("LosesByBurst", false);
			
			if (null != field)
			{
				mLosesByBurst = field.Integer;
			}
			
			field = record.GetSaveLoadField("WasScanned", false);
			
			if (null != field)
			{
				mWasScanned = field.Boolean;
			}
			
			SaveLoadManager.SaveLoadField battlesField = record.GetSaveLoadField("BattleRecords", false);
			
			if (battlesField != null)
			{
				System.IO.BinaryReader reader = battlesField.BeginStreamRead();

				// A one-byte count, followed by that many BladeBattle entries read in sequence
				// with the save's version.
				int count = reader.ReadByte();

				if (count > 0)
				{
					mBattles = new List<BladeBattle>();
					for (i = 0; i < count; ++i)
					{
						mBattles.Add(new BladeBattle(reader, version, this));
					}
                }
			}
			
			battlesField = record.GetSaveLoadField("SpiritBattleRecords", false);
			
			if (battlesField != null)
			{
				System.IO.BinaryReader reader = battlesField.BeginStreamRead();
				
				int count = reader.ReadByte();
				
				if (count > 0)
				{
					mSpiritBattles = new List<BladeBattle>();
					for (i = 0; i < count; ++i)
					{
						mSpiritBattles.Add(new BladeBattle(reader, version, this));
					}
				}
			}
		}
		
		/// <summary>
		/// Drops entries at index 24 until fewer than 25 remain, then inserts the new battle at the
		/// front, so the list stays newest first with at most 25 entries. Example: a full list of
		/// 25 loses its oldest entry and ends at 25 again. The own level is the top's current level
		/// from the database. Player battles also carry the current tournament's title; spirit
		/// battles do not.
		/// </summary>
		public void AddBattleRecord(bool spiritTrack, BladePartId opponentTop, BladePartId opponentMiddle, BladePartId opponentBottom, int opponentLevel, int result)
		{
			if (spiritTrack)
			{
				if (mSpiritBattles != null)
				{
					while (mSpiritBattles.Count >= 25)
					{
						mSpiritBattles.RemoveAt(24);
					}
				}
				else
				{
					mSpiritBattles = new List<BladeBattle>();
				}
				
				mSpiritBattles.Insert(0, new BladeBattle(mMiddle.ObjectName,
				                                         mBottom.ObjectName,
				                                         PlayerSaveDataManager.Instance.GetBladeTopLevel(mTop.ObjectName),
				                                         opponentTop, 
				                                         opponentMiddle,
				                                         opponentBottom,
				                                         opponentLevel,
				                                         result, DateTime.Now, this));
			}
			else
			{
				if (mBattles != null)
				{
					while (mBattles.Count >= 25)
					{
						mBattles.RemoveAt(24);
					}
				}
				else
				{
					mBattles = new List<BladeBattle>();
				}

				string tournamentName = string.Empty;
				Tournament tournament = MatchManager.Instance.GetCurrentTournament();

				if (tournament != null)
				{
					tournamentName = tournament.GenerateTitle(" ");
				}

				mBattles.Insert(0, new BladeBattle(mMiddle.ObjectName,
				                                   mBottom.ObjectName,
				                                   PlayerSaveDataManager.Instance.GetBladeTopLevel(mTop.ObjectName),
				                                   opponentTop, 
				                                   opponentMiddle,
				                                   opponentBottom,
				                                   opponentLevel,
				                                   result, DateTime.Now, this, string.Empty, tournamentName));

			}

		}
	}

	/// <summary>
	/// Up to eight offered items in a fixed array, plus the packed start time of the sale.
	/// </summary>
	public class StoreList
	{
		public StoreItem[] mItems;
		
		byte mYearMonth;
		byte mDay;
		byte mHour;
		byte mMinute;
		
		public StoreList()
		{
			mItems = new StoreItem[8];
			ClearList();
		}
		
		/// <summary>
		/// Packed the same way as BladeBattle's timestamp. Before the time is set or loaded, the
		/// bytes are zero, which gives month 0, and the DateTime constructor rejects that with an
		/// exception. Set or load the time before reading it.
		/// </summary>
		public DateTime TimeSaleStart
		{
			get
			{
				DateTime ret = new DateTime(((mYearMonth & 0xf0) >> 4) + 2016, mYearMonth & 0xf, mDay, mHour, mMinute, 0);
				
				return ret;
			}
			
			set
			{
				mYearMonth = (byte)(((value.Year - 2016) << 4) | value.Month);
				mDay = (byte)value.Day;
				mHour = (byte)value.Hour;
				mMinute = (byte)value.Minute;
			}
		}
		
		public void ClearList()
		{
			for (int i = 0; i < mItems.Length; ++i)
			{
				mItems[i] = null;
			}
		}
		
		/// <summary>
		/// Fills the first empty entry. When all eight entries are taken, the item is not added.
		/// </summary>
		public void AddItem(StoreItem item)
		{
			for (int i = 0; i < mItems.Length; ++i)
			{
				if (null == mItems[i])
				{
					mItems[i] = item;
					return;
				}
			}
		}

		/// <summary>
		/// Writes a count byte, then the non-null items in array order, then the four time bytes.
		/// With no items, only the zero count is written and no time.
		/// </summary>
		public void Save(SaveLoadManager.SaveLoadFile file, bool forBackup)
		{
			SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("StoreList", true);

			SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("Items",true);
			
			System.IO.BinaryWriter writer = field.BeginStreamWrite();
			
			int count = GetNumberItems();
						
			if (count > 0)
			{
				writer.Write((byte)count);
				for (int i = 0; i < mItems.Length; ++i)
				{
					if (null != mItems[i])
					{
						mItems[i].Save(writer);
					}
				}
				
                writer.Write(mYearMonth);
				writer.Write(mDay);
				writer.Write(mHour);
				writer.Write(mMinute);
			}
			else
			{
				writer.Write((byte)0);
			}
			
			field.EndStreamWrite(writer);
		}
		
		/// <summary>
		/// Fills entries 0 to count - 1 in order, so after a save and load the items sit at the
		/// front of the array. The time is read only after a non-zero count. Save never writes more
		/// than eight items, which is the array size.
		/// </summary>
		public void Load(int version)
		{
			SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
			
			SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("StoreList", false);

			if (record != null)
			{
				SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("Items",true);
				
				if (field != null)
				{
					System.IO.BinaryReader reader = field.BeginStreamRead();
					int count = reader.ReadByte();
					
					if (count > 0)
					{
						for (int i = 0; i < count; ++i)
						{
							mItems[i] = new StoreItem();
							mItems[i].Load(reader, version);
						}

						mYearMonth = reader.ReadByte();
						mDay = reader.ReadByte();
						mHour = reader.ReadByte();
						mMinute = reader.ReadByte();
					}
				}
			}
		}
		
		public int GetNumberItems()
		{
			int count = 0;
			
			for (int i = 0; i < mItems.Length; ++i)
			{
				if (null != mItems[i])
				{
					++count;
				}
			}
			
			return count;
		}
		
		/// <summary>
		/// Serialized as a length-prefixed string written through Utility, followed by three 32-bit
		/// integers: type, variant and cost.
		/// </summary>
		public class StoreItem
		{
			public string mPartName;
			public BladeManager.BladePartType mPartType;
			public int mVariant;
			public int mCost;
			
			public StoreItem()
			{
			}
			
			public StoreItem(string partName, BladeManager.BladePartType partType, int variant, int cost)
			{
				mPartName = partName;
				mPartType = partType;
				mVariant = variant;
				mCost = cost;
			}

			public void Save(System.IO.BinaryWriter writer)
			{
				Utility.WriteString(writer, mPartName);
				writer.Write((int)mPartType);
				writer.Write(mVariant);
				writer.Write(mCost);
			}

			public void Load(System.IO.BinaryReader reader, int version)
			{
				mPartName = Utility.ReadString(reader);
				mPartType = (BladeManager.BladePartType)reader.ReadInt32();
				mVariant = reader.ReadInt32();
				mCost = reader.ReadInt32();
			}

			public override string ToString()
			{
				return mPartName + " " + mVariant;
			}
		}
	}
	
	/// <summary>
	/// The set of unlocked arena ids, kept free of duplicates by UnlockArena. Unlike the manager's
	/// UnlockArena, this one does not change the current arena.
	/// </summary>
	public class Arenas
	{
		List<int> mUnlockedArenaIds;

		public Arenas()
		{
			mUnlockedArenaIds = new List<int>();
		}

		public bool IsArenaUnlocked( int id )
		{
			return mUnlockedArenaIds.Contains(id);
		}

		public void UnlockArena( int id )
		{
			if (!mUnlockedArenaIds.Contains(id))
			{
				mUnlockedArenaIds.Add(id);
			}
		}
		
		/// <summary>
		/// Writes a count byte, then each id as a 32-bit integer, so up to 255 ids round-trip.
		/// </summary>
		public void Save(SaveLoadManager.SaveLoadFile file, bool forBackup)
		{
			SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("Arenas", true);
			
			SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("Ids",true);
			
			System.IO.BinaryWriter writer = field.BeginStreamWrite();
			
			int count = mUnlockedArenaIds.Count;
			
			if (count > 0)
			{
				writer.Write((byte)count);
				for (int i = 0; i < count; ++i)
				{
					writer.Write(mUnlockedArenaIds[i]);
				}
			}
			else
			{
				writer.Write((byte)0);
			}
			
			field.EndStreamWrite(writer);
		}
		
		/// <summary>
		/// Adds the saved ids to those Initialize unlocked, each id once.
		/// </summary>
		public void Load(int version)
		{
			SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
			
			SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("Arenas", false);
			
			if (record != null)
			{
				SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("Ids",true);
				
				if (field != null)
				{
					System.IO.BinaryReader reader = field.BeginStreamRead();
					int count = reader.ReadByte();
					
					if (count > 0)
					{
						for (int i = 0; i < count; ++i)
						{
							UnlockArena(reader.ReadInt32());
						}
					}
				}
			}
		}
	}
}

/*
 * Wraps the Localytics Unity plugin in a lazily created singleton and turns game moments into
 * named events with string attributes and application-scope profile counters. Initialize should
 * run first. It makes sure a persistent random id exists in PlayerSaveDataManager, sets it as the
 * customer id, and tags and uploads a Startup event. Each Record method builds a fresh attribute
 * dictionary, reading blade, arena, match and save data from the other managers, and sends it
 * through TagEvent, which uploads after every event. Many recorders also bump profile counters, so
 * win, loss and purchase totals build up per user.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnalyticsManager
{
    /// <summary>
    /// Holds the instance that Instance hands out; it is created on first access and never reset in
    /// this class.
    /// </summary>
    private static AnalyticsManager s_Instance;
    public static AnalyticsManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new AnalyticsManager();
            }
            return s_Instance;
        }
    }

    public void Initialize(string userId)
    {
        // The customer id is the saved random id; when that is null or empty a new one is
        // generated and stored back, so later launches reuse the same id.
        string id = PlayerSaveDataManager.Instance.RandomId;

        if (string.IsNullOrEmpty(id))
        {
            id = PlayerSaveDataManager.Instance.GenerateRandomId();
            PlayerSaveDataManager.Instance.RandomId = id;
        }

        LocalyticsUnity.Localytics.LoggingEnabled = true;
        LocalyticsUnity.Localytics.CustomerId = id;

        // Tagged after the customer id is set and uploaded at once rather than waiting for a later
        // event.
        LocalyticsUnity.Localytics.TagEvent("Startup", null, 0);
        LocalyticsUnity.Localytics.Upload();
    }

    /// <summary>
    /// Passes the attributes through unchanged with 0 as the third argument, then calls Upload, so
    /// every recorder below costs one Upload call.
    /// </summary>
    public void TagEvent(string eventName, Dictionary<string, string> attributes)
    {
        LocalyticsUnity.Localytics.TagEvent(eventName, attributes, 0);
        LocalyticsUnity.Localytics.Upload();
    }

    /// <summary>
    /// Profile values are written at application scope; this long overload and the string one below
    /// differ only in the value type.
    /// </summary>
    public void SetProfileAttribute(string attributeName, long value)
    {
        LocalyticsUnity.Localytics.SetProfileAttribute(attributeName, value, LocalyticsUnity.Localytics.ProfileScope.Application);
    }

    public void SetProfileAttribute(string attributeName, string value)
    {
        LocalyticsUnity.Localytics.SetProfileAttribute(attributeName, value, LocalyticsUnity.Localytics.ProfileScope.Application);
    }

    /// <summary>
    /// Adds value to the stored counter at application scope; the recorders call it with 1 to keep
    /// running totals such as Wins or Tournaments.
    /// </summary>
    public void IncrementProfileAttribute(string attributeName, long value)
    {
        LocalyticsUnity.Localytics.IncrementProfileAttribute(attributeName, value, LocalyticsUnity.Localytics.ProfileScope.Application);
    }

    /// <summary>
    /// Uploads on demand; the profile attribute methods above do not call Upload themselves, unlike
    /// TagEvent.
    /// </summary>
    public void UploadData()
    {
        LocalyticsUnity.Localytics.Upload();
    }

    #region Recorders
    public void EnterBladeRoom()
    {
        // LastMessage is overwritten with the current UTC time on every entry, before any event is
        // chosen.
        var utcTime = System.DateTime.UtcNow;
        var lastTime = PlayerSaveDataManager.Instance.LastMessage;
        PlayerSaveDataManager.Instance.LastMessage = utcTime;

        // While NotifiedTournament is false, this branch sends NewTournamentAvailable and sets the
        // flag, so that event goes out once and later entries take the random branch.
        if (!PlayerSaveDataManager.Instance.NotifiedTournament)
        {
            PlayerSaveDataManager.Instance.NotifiedTournament = true;
            TagEvent("NewTournamentAvailable", new Dictionary<string, string>());
        }
        else
        {
            // EnterBladeRoom is always a candidate, so the list is never empty and the random pick
            // below always has an index to return.
            var options = new List<string>();
            options.Add("EnterBladeRoom");

            // Example: 800 points, a scanned blade with the avatar track unused, and no
            // multiplayer give three options: EnterBladeRoom, LowBeycoins and CanUseAvatarTrack.
            if (PlayerSaveDataManager.Instance.GetNumPoints() < 1000)
            {
                options.Add("LowBeycoins");
            }

            if (PlayerSaveDataManager.Instance.HasAnyBladeBeenScanned() && !PlayerSaveDataManager.Instance.UsedAvatarTrack)
            {
                options.Add("CanUseAvatarTrack");
            }

            if (PlayerSaveDataManager.Instance.UsedMultiplayer)
            {
                options.Add("CanMultiplayerBattle");
            }

            // Random.Range with integer bounds excludes the upper bound, so the index runs from 0
            // to Count - 1 and each option has equal odds, one third each in the example above.
            string random = options[UnityEngine.Random.Range(0, options.Count)];
            TagEvent(random, new Dictionary<string, string>());
        }
    }


    public void RecordTournament(int slot, Tournament tournament, int place)
    {
        // Reports the blade stored in the given save slot, with part names resolved through
        // BladeManager from the parts' object names.
        BladeDescription blade = PlayerSaveDataManager.Instance.GetBladeDescription(slot);

        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes["PlayerTop"] = BladeManager.Instance.GetTopPartName(blade.Top.ObjectName);
        attributes["PlayerTopLvl"] = blade.TopLevel.ToString();
        attributes["PlayerMiddle"] = BladeManager.Instance.GetMiddleObjectName(blade.Middle.ObjectName);
        attributes["PlayerMiddleLvl"] = blade.MiddleLevel.ToString();
        attributes["PlayerBottom"] = BladeManager.Instance.GetBottomObjectName(blade.Bottom.ObjectName);
        attributes["PlayerBottomLvl"] = blade.BottomLevel.ToString();
        attributes["Place"] = place.ToString();
        // Only place 1 counts as a win; place 2 or lower gives False here and increments
        // TournamentLosses below.
        attributes["WonTournament"] = (place == 1).ToString();
        attributes["Opponents"] = tournament.opponents.Length.ToString();
        attributes["Cost"] = tournament.entryCost.ToString();
        attributes["RequiredLevel"] = tournament.requiredLevel.ToString();
        // A null or empty spirit requirement is reported as the literal [None], so the attribute
        // is never blank.
        attributes["RequiredSpirit"] = string.IsNullOrEmpty(tournament.requiredSpirit) ? "[None]" : tournament.requiredSpirit;
        attributes["ExperienceEarned"] = tournament.GetExperience(place).ToString();
        attributes["CoinsEarned"] = tournament.GetPoints(place).ToString();

        // Counters are bumped before the event is tagged; Tournaments grows by one together with
        // exactly one of TournamentWins or TournamentLosses.
        if (place == 1)
        {
            IncrementProfileAttribute("TournamentWins", 1);
        }
        else
        {
            IncrementProfileAttribute("TournamentLosses", 1);
        }
        IncrementProfileAttribute("Tournaments", 1);

        TagEvent("Tournament", attributes);
    }

    public void RecordBattle( int player1Score, int player2Score,
        int player1Bursts, int player2Bursts,
        int rounds, int spiritUses, int slingShockUses, int abilityUses,
        bool tournament, bool multiplayer, bool friendMultiplayer, bool leagueBattle
        )
    {
        // Player 1 is reported as the local blade and player 2 as the remote one, so scores and
        // bursts pair with the Player and Opponent part attributes in that order.
        BeyBlade local = BladeManager.Instance.GetLocalBlade();
        BeyBlade remote = BladeManager.Instance.GetRemoteBlade();

        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes["PlayerTop"] = local.Top.PartName;
        attributes["PlayerTopLvl"] = local.Top.Level.ToString();
        attributes["PlayerMiddle"] = local.Middle.PartName;
        attributes["PlayerMiddleLvl"] = local.Middle.Level.ToString();
        attributes["PlayerBottom"] = local.Bottom.PartName;
        attributes["PlayerBottomLvl"] = local.Bottom.Level.ToString();
        attributes["OpponentTop"] = remote.Top.PartName;
        attributes["OpponentTopLvl"] = remote.Top.Level.ToString();
        attributes["OpponentMiddle"] = remote.Middle.PartName;
        attributes["OpponentMiddleLvl"] = remote.Middle.Level.ToString();
        attributes["OpponentBottom"] = remote.Bottom.PartName;
        attributes["OpponentBottomLvl"] = remote.Bottom.Level.ToString();
        attributes["Score"] = player1Score.ToString();
        attributes["OpponentScore"] = player2Score.ToString();
        attributes["Bursts"] = player1Bursts.ToString();
        attributes["OpponentBursts"] = player2Bursts.ToString();
        attributes["SpiritUses"] = spiritUses.ToString();
        attributes["SlingShockUses"] = slingShockUses.ToString();
        attributes["AbilityUses"] = abilityUses.ToString();
        attributes["Rounds"] = rounds.ToString();
        attributes["Tournament"] = tournament.ToString();
        attributes["Multiplayer"] = multiplayer.ToString();
        attributes["BladerLevel"] = BeymasterManager.Instance.Level.ToString();
        attributes["PromoContest"] = local.Top.ContestPart.ToString();
        // The blader level is sent both as an event attribute and as a string profile attribute,
        // so the profile holds the level from the latest recorded battle.
        SetProfileAttribute("BladerLevel", BeymasterManager.Instance.Level.ToString());
        // FriendMultiplayer is added only for multiplayer battles, while LeagueBattle is present
        // on every battle event.
        if (multiplayer)
        {
            attributes["FriendMultiplayer"] = friendMultiplayer.ToString();
        }
        attributes["LeagueBattle"] = leagueBattle.ToString();

        // Outcome comes from the scores alone: 3 to 2 is a Win, 2 to 3 a Loss and 2 to 2 a Draw,
        // and Matches is incremented in every case.
        if (player1Score > player2Score)
        {
            attributes["Outcome"] = "Win";
            IncrementProfileAttribute("Wins", 1);
        }
        else if (player2Score > player1Score)
        {
            attributes["Outcome"] = "Loss";
            IncrementProfileAttribute("Losses", 1);
        }
        else
        {
            attributes["Outcome"] = "Draw";
            IncrementProfileAttribute("Draws", 1);
        }
        IncrementProfileAttribute("Matches", 1);

        TagEvent("Battle", attributes);
    }

    /// <summary>
    /// Reports a finished event with the blade's three part names looked up from its description;
    /// BladeLevel uses the top part's level only.
    /// </summary>
    public void RecordWBBAEventComplete(string eventType, int playerPosition, BladeDescription playerBlade, bool didComplete, int pointsScored, int battlesPlayed, int bmpReward, int beycoinReward) {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes["EventType"] = eventType;
        attributes["FinishPosition"] = playerPosition.ToString();
        attributes["BladeLayer"] = BladeManager.Instance.GetBladeTop(playerBlade.Top).PartName;
        attributes["BladeDisk"] = BladeManager.Instance.GetBladeMiddle(playerBlade.Middle).PartName;
        attributes["BladeDriver"] = BladeManager.Instance.GetBladeBottom(playerBlade.Bottom).PartName;
        attributes["BladeLevel"] = playerBlade.TopLevel.ToString();
        attributes["PointsScored"] = pointsScored.ToString();
        attributes["MatchesPlayed"] = battlesPlayed.ToString();
        attributes["BladerPointReward"] = bmpReward.ToString();
        attributes["BeycoinReward"] = beycoinReward.ToString();
        
        TagEvent("WBBAEventComplete", attributes);
    }

    /// <summary>
    /// Sends the same blade attributes as the completion record, at the moment the player enters
    /// the event.
    /// </summary>
    public void RecordWBBAEventEntered(string eventType, BladeDescription playerBlade) {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes["EventType"] = eventType;
        attributes["BladeLayer"] = BladeManager.Instance.GetBladeTop(playerBlade.Top).PartName;
        attributes["BladeDisk"] = BladeManager.Instance.GetBladeMiddle(playerBlade.Middle).PartName;
        attributes["BladeDriver"] = BladeManager.Instance.GetBladeBottom(playerBlade.Bottom).PartName;
        attributes["BladeLevel"] = playerBlade.TopLevel.ToString();
        
        TagEvent("WBBAEventEntered", attributes);
    }

    /// <summary>
    /// The event is tagged before the counter changes; a scanned blade adds to NumBladesScanned and
    /// any other to NumBladesPurchased, never both.
    /// </summary>
    public void RecordBladePurchase(string productName, int scanId, bool scanned)
    {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes["ProductName"] = productName;
        attributes["ScanId"] = scanId.ToString();
        attributes["Scanned"] = scanned.ToString();

        TagEvent("BladePurchase", attributes);

        if (scanned)
        {
            IncrementProfileAttribute("NumBladesScanned", 1);
        }
        else
        {
            IncrementProfileAttribute("NumBladesPurchased", 1);
        }
    }

    public void RecordVariantPurchase(string partName, int variantId)
    {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes["PartName"] = partName;
        attributes["VaraintId"] = variantId.ToString();
        
        TagEvent("VariantPurchase", attributes);
        // Each call adds one to NumVariantPurchases, whatever the part or variant.
        IncrementProfileAttribute("NumVariantPurchases", 1);
    }

    /// <summary>
    /// Follows RecordBladePurchase for arenas, splitting the count between NumArenasScanned and
    /// NumArenasPurchased by the scanned flag.
    /// </summary>
    public void RecordArenaPurchase(int id, bool scanned)
    {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes["ArenaId"] = id.ToString();
        attributes["Scanned"] = scanned.ToString();

        TagEvent("ArenaPurchase", attributes);
        if (scanned)
        {
            IncrementProfileAttribute("NumArenasScanned", 1);
        }
        else
        {
            IncrementProfileAttribute("NumArenasPurchased", 1);
        }
    }

    /// <summary>
    /// Only tags an event; no profile counter changes for accessories.
    /// </summary>
    public void RecordAccessoryScanned(int id)
    {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes["AccessoryId"] = id.ToString();

        TagEvent("AccessoryScanned", attributes);
    }

    public void RecordCoinsRecieved(int amount, string source, string details = null)
    {
        // Amounts of zero or less produce no event at all, so only actual gains are reported.
        if (amount > 0)
        {
            Dictionary<string, string> attributes = new Dictionary<string, string>();
            attributes["Amount"] = amount.ToString();
            attributes["Source"] = source;
            // Details is skipped only when null, so an empty string is still sent as an attribute.
            if (details != null)
            {
                attributes["Details"] = details;
            }

            TagEvent("CoinsRecieved", attributes);
        }
    }

    /// <summary>
    /// Reports one avatar track run's totals exactly as passed in; no profile counters change.
    /// </summary>
    public void RecordAvatarTrack(int wins, int losses, int experience, int coins)
    {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes["Wins"] = wins.ToString();
        attributes["Losses"] = losses.ToString();
        attributes["Experience"] = experience.ToString();
        attributes["Coins"] = coins.ToString();

        TagEvent("AvatarTrack", attributes);
    }

    /// <summary>
    /// Both a minute count and a preformatted time string are sent as given by the caller; nothing
    /// here derives one from the other.
    /// </summary>
    public void RecordAchievementComplete(string type, int bpReward, int requirement, int tier, int minutesToComplete, string timeToCompleteStamp) {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes["Type"] = type;
        attributes["BladerPointReward"] = bpReward.ToString();
        attributes["Requirement"] = requirement.ToString();
        attributes["Tier"] = tier.ToString();
        attributes["MinutesToComplete"] = minutesToComplete.ToString();
        attributes["TimeToComplete"] = timeToCompleteStamp;
        
        TagEvent("AchievementComplete", attributes);
    }

    public void RecordVideoClick(string videoId)
    {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes["VideoId"] = videoId;

        TagEvent("VideoClicked", attributes);
    }

    /// <summary>
    /// Each call tags one event carrying the watch length and reward flag next to the video id.
    /// </summary>
    public void RecordVideoWatchTime(string videoId, bool rewarded, int secondsWatched)
    {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes["VideoId"] = videoId;
        attributes["SecondsWatched"] = secondsWatched.ToString();
        attributes["Rewarded"] = rewarded.ToString();

        TagEvent("VideoWatched", attributes);
    }

    public void RecordFriendRequestSent()
    {
        // The attribute dictionary stays empty; the event name alone carries the information.
        Dictionary<string, string> attributes = new Dictionary<string, string>();

        TagEvent("FriendRequestSent", attributes);
    }

    public void RecordFriendRequestAccepted()
    {
        Dictionary<string, string> attributes = new Dictionary<string, string>();

        TagEvent("FriendRequestAccepted", attributes);
    }

    public void RecordRCConnect()
    {
        Dictionary<string, string> attributes = new Dictionary<string, string>();

        TagEvent("RCConnect", attributes);
    }

    public void RecordRCBattle()
    {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        // Reads the currently selected blade from save data, not BladeManager's local blade, and
        // reports only its top part name.
        var blade = PlayerSaveDataManager.Instance.GetBladeDescription(PlayerSaveDataManager.Instance.CurrentBlade);
        attributes["PlayerTop"] = BladeManager.Instance.GetTopPartName(blade.Top.ObjectName);
        
        TagEvent("RCBattle", attributes);
    }

    public void RecordRCAvatarAttack()
    {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        // Same lookup as RecordRCBattle, tagged under its own event name.
        var blade = PlayerSaveDataManager.Instance.GetBladeDescription(PlayerSaveDataManager.Instance.CurrentBlade);
        attributes["PlayerTop"] = BladeManager.Instance.GetTopPartName(blade.Top.ObjectName);
        
        TagEvent("RCAvatarAttack", attributes);
    }

    public void RecordSlingShockUsage()
    {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        // Arena id and name are read from ArenaManager when the call is made, so they describe
        // whatever arena is current at that moment.
        attributes["ArenaId"] = ArenaManager.Instance.GetCurrentArenaId().ToString();
        attributes["ArenaName"] = ArenaManager.Instance.GetCurrentArenaName();
        
        TagEvent("SlingShockTrigger", attributes);
    }

    /// <summary>
    /// Slot 0 maps to One Day and 1 to One Week; slot 2 and every other value, negative ones
    /// included, fall through to One Month, so slot 5 gives One Month.
    /// </summary>
    private static string GetLeagueSlotName(int slotId)
    {
        switch (slotId)
        {
            case 0:
                return "One Day";
            case 1:
                return "One Week";
            case 2:
            default:
                return "One Month";
        }
    }

    public void RecordLeagueCreation(int slotId, int friendCount)
    {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        // Every league recorder starts from this duration name, so league events can be grouped by
        // league length.
        attributes["LeagueType"] = GetLeagueSlotName(slotId);
        attributes["FriendCount"] = friendCount.ToString();

        TagEvent("LeagueCreation", attributes);
    }

    public void RecordLeagueJoin(int slotId)
    {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes["LeagueType"] = GetLeagueSlotName(slotId);

        TagEvent("LeagueAcceptInvite", attributes);
    }

    public void RecordLeagueDecline(int slotId)
    {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes["LeagueType"] = GetLeagueSlotName(slotId);

        TagEvent("LeagueDeclineInvite", attributes);
    }

    public void RecordLeagueLeave(int slotId, bool isComplete)
    {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes["LeagueType"] = GetLeagueSlotName(slotId);
        attributes["IsComplete"] = isComplete.ToString();

        TagEvent("LeagueLeave", attributes);
    }

    public void RecordLeagueDigitalHeadToHead(int slotId)
    {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes["LeagueType"] = GetLeagueSlotName(slotId);
        // The arena is read at call time, so this must be recorded while the battle's arena is
        // still current.
        attributes["ArenaId"] = ArenaManager.Instance.GetCurrentArenaId().ToString();
        attributes["ArenaName"] = ArenaManager.Instance.GetCurrentArenaName();

        TagEvent("LeagueDigitalHeadToHead", attributes);
    }

    public void RecordLeagueDigitalExhibition(int slotId, bool win)
    {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes["LeagueType"] = GetLeagueSlotName(slotId);
        attributes["ArenaId"] = ArenaManager.Instance.GetCurrentArenaId().ToString();
        attributes["ArenaName"] = ArenaManager.Instance.GetCurrentArenaName();
        attributes["Win"] = win.ToString();
        // Only the three known difficulties add a Difficulty attribute; any other value leaves the
        // attribute out and the event is still tagged.
        switch (MatchManager.Instance.GetWBBAOpponentDifficulty())
        {
            case WBBATournamentManager.WBBAOpponentDifficulty.EASY:
                attributes["Difficulty"] = "EASY";
                break;
            case WBBATournamentManager.WBBAOpponentDifficulty.MEDIUM:
                attributes["Difficulty"] = "MEDIUM";
                break;
            case WBBATournamentManager.WBBAOpponentDifficulty.HARD:
                attributes["Difficulty"] = "HARD";
                break;
            default:
                break;
        }

        TagEvent("LeagueDigitalExhibition", attributes);
    }

    /// <summary>
    /// Reports a toy head-to-head with the per-finish-type counts the caller passes, along with the
    /// league length and current arena.
    /// </summary>
    public void RecordLeagueToyHeadToHead(int slotId, bool isInTournament, int rounds, int survivorFinishes, int ringOuts, int bursts)
    {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes["LeagueType"] = GetLeagueSlotName(slotId);
        attributes["ArenaId"] = ArenaManager.Instance.GetCurrentArenaId().ToString();
        attributes["ArenaName"] = ArenaManager.Instance.GetCurrentArenaName();
        attributes["IsInTournament"] = isInTournament.ToString();
        attributes["Rounds"] = rounds.ToString();
        attributes["SurvivorFinishes"] = survivorFinishes.ToString();
        attributes["RingOuts"] = ringOuts.ToString();
        attributes["Bursts"] = bursts.ToString();

        TagEvent("LeagueToyHeadToHead", attributes);
    }

    /// <summary>
    /// Records the league length, current arena and number of players for a toy tournament.
    /// </summary>
    public void RecordLeagueToyTournament(int slotId, int playerCount)
    {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes["LeagueType"] = GetLeagueSlotName(slotId);
        attributes["ArenaId"] = ArenaManager.Instance.GetCurrentArenaId().ToString();
        attributes["ArenaName"] = ArenaManager.Instance.GetCurrentArenaName();
        attributes["PlayerCount"] = playerCount.ToString();

        TagEvent("LeagueToyTournament", attributes);
    }
    #endregion
}

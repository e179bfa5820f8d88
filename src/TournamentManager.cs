/*
 * Creates, stores and fetches tournaments through the player save data. One weekly tournament,
 * under "WeeklyTournament", is rebuilt after it expires. Five challenge slots, under "Challenge1"
 * to "Challenge5", are rebuilt once completed. Generation picks a restriction and reads every
 * blade slot for owned spirits and the best top part level. It then draws boss and opponents at
 * one level derived from those. MarkTournamentComplete maps id 0 to the weekly record.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TournamentManager
{
    /// <summary>
    /// Name variants indexed by Tournament.nameVariant. GetNameVariant clamps out-of-range indexes,
    /// so 12 gives "CLASH".
    /// </summary>
    private static readonly string[] namePool = new string[]
    {
        "Battle",
        "Rumble",
        "Challenge",
        "Throwdown",
        "Survivor",
        "Bash",
        "Barrage",
        "Clash"
    };

    private static TournamentManager s_Instance;

    /// <summary>
    /// Stored as a byte in saves, so the member order must stay fixed. Random.Range(1, 4) in
    /// GenerateTournament picks among the last three.
    /// </summary>
    public enum RestrictionType : byte
    {
        None,
        Level,
        BladeType,
        Spirit
    }

    public TournamentManager()
    {
    }

    public static TournamentManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new TournamentManager();
            }
            return s_Instance;
        }
    }

    public string GetNameVariant(int index)
    {
        return namePool[Mathf.Clamp(index, 0, namePool.Length - 1)].ToUpper();
    }

    /// <summary>
    /// Regenerated when no record exists, when it has no expiry, or when now is past the expiry.
    /// The new one is saved at once and the notified flag is cleared.
    /// </summary>
    public Tournament GetWeeklyTournament()
    {
        Tournament tournament = PlayerSaveDataManager.Instance.LoadTournament("WeeklyTournament");
        if (tournament == null || !tournament.expires.HasValue || DateTime.Now > tournament.expires.Value)
        {
            tournament = GenerateTournament(RestrictionType.None, true, true);
            PlayerSaveDataManager.Instance.NotifiedTournament = false;
            PlayerSaveDataManager.Instance.SaveTournament("WeeklyTournament", tournament);
        }
        return tournament;
    }

    public Tournament GenerateTournament(RestrictionType restrictionType, bool available, bool weekly)
    {
        Tournament tournament = new Tournament();
        if (weekly)
        {
            // Expires at midnight at the start of the coming Sunday. On a Wednesday (day 3), 4
            // days are added; on a Sunday, a full 7.
            tournament.expires = new DateTime?(DateTime.Now.Date.AddDays(7 - (int)DateTime.Now.DayOfWeek));
        }
        tournament.restriction = restrictionType;
        if (tournament.restriction == RestrictionType.None)
        {
            tournament.restriction = (RestrictionType)UnityEngine.Random.Range(1, 4);
        }
        // Gathers owned spirits and the best top part level across all blade slots; with no slots,
        // bestLevel stays 0.
        List<string> ownedSpirits = new List<string>();
        int bestLevel = 0;
        for (int i = 0; i < PlayerSaveDataManager.Instance.mBladeSlots.Count; i++)
        {
            string partName = BladeManager.Instance.GetBladeTop(PlayerSaveDataManager.Instance.GetBladeSlot(i).mTop).PartName;
            ownedSpirits.Add(partName);
            bestLevel = Mathf.Max(PlayerSaveDataManager.Instance.GetBladeSlotTopPartLevel(i), bestLevel);
        }
        List<string> unownedSpirits = new List<string>();
        for (int j = 0; j < BladeManager.Instance.GetNumBladeTops(); j++)
        {
            string partName = BladeManager.Instance.GetBladeTop(j).PartName;
            if (!ownedSpirits.Contains(partName))
            {
                unownedSpirits.Add(partName);
            }
        }
        // Integer Range excludes its upper bound, so the level runs from 1 to bestLevel inclusive.
        int level = UnityEngine.Random.Range(1, bestLevel + 1);
        // An available level challenge for a player whose best is level 1 becomes a blade-type
        // challenge instead.
        if (available && bestLevel == 1 && tournament.restriction == RestrictionType.Level)
        {
            tournament.restriction = RestrictionType.BladeType;
        }
        switch (tournament.restriction)
        {
            case RestrictionType.Level:
                // An unavailable level challenge asks for one level above the best, capped at 5:
                // best 3 gives 4, and best 5 stays 5. This level also sets the boss and opponents
                // below.
                level = ((!available) ? Mathf.Min(5, bestLevel + 1) : level);
                tournament.requiredLevel = level;
                break;
            case RestrictionType.BladeType:
                // Random.Range(1, 5) draws ability type values 1 through 4.
                tournament.requiredType = (Ability.AbilityType)UnityEngine.Random.Range(1, 5);
                break;
            case RestrictionType.Spirit:
                // An unavailable spirit challenge names a spirit the player does not own, falling
                // back to owned ones when none are left; with none owned, any spirit is named.
                List<string> candidates = ((!available && unownedSpirits.Count > 0) || ownedSpirits.Count == 0) ? unownedSpirits : ownedSpirits;
                tournament.requiredSpirit = candidates[UnityEngine.Random.Range(0, candidates.Count)];
                break;
        }
        tournament.boss = BladeManager.Instance.GetRandomBlade(level);
        // Weekly tournaments get 4 opponents and others 2 or 3, which also fixes the entry cost
        // and reward tables.
        tournament.opponents = new BladeDescription[(!weekly) ? UnityEngine.Random.Range(2, 4) : 4];
        tournament.nameVariant = UnityEngine.Random.Range(0, namePool.Length);
        for (int k = 0; k < tournament.opponents.Length; k++)
        {
            tournament.opponents[k] = BladeManager.Instance.GetRandomBlade(level);
        }
        return tournament;
    }

    /// <summary>
    /// A saved challenge is reused until completed. Challenges are generated without an expiry, so
    /// a completed one is replaced on the next fetch. The id is set again after loading, so the
    /// slot number overrides the stored one.
    /// </summary>
    public Tournament LoadOrGenerateTournament(int id, RestrictionType restrictionType, bool available)
    {
        Tournament tournament = PlayerSaveDataManager.Instance.LoadTournament("Challenge" + id);
        if (tournament == null || (tournament.completed && !tournament.expires.HasValue))
        {
            tournament = GenerateTournament(restrictionType, available, false);
            tournament.id = id;
            PlayerSaveDataManager.Instance.SaveTournament("Challenge" + id, tournament);
        }
        tournament.id = id;
        return tournament;
    }

    /// <summary>
    /// Slots 1 to 3 are available challenges with a random restriction. Slot 4 asks for a spirit
    /// and slot 5 for a level, both generated as not available. Each call loads, and may generate
    /// and save, all five.
    /// </summary>
    public Tournament[] GetChallenges()
    {
        return new Tournament[]
        {
            LoadOrGenerateTournament(1, RestrictionType.None, true),
            LoadOrGenerateTournament(2, RestrictionType.None, true),
            LoadOrGenerateTournament(3, RestrictionType.None, true),
            LoadOrGenerateTournament(4, RestrictionType.Spirit, false),
            LoadOrGenerateTournament(5, RestrictionType.Level, false)
        };
    }

    /// <summary>
    /// Id 0 means the weekly tournament. A missing record leaves nothing to mark or save.
    /// </summary>
    public void MarkTournamentComplete(int id)
    {
        string recordName = (id != 0) ? ("Challenge" + id) : "WeeklyTournament";
        Tournament tournament = PlayerSaveDataManager.Instance.LoadTournament(recordName);
        if (tournament != null)
        {
            tournament.completed = true;
            PlayerSaveDataManager.Instance.SaveTournament(recordName, tournament);
            PlayerSaveDataManager.Instance.SavePlayerData(false);
        }
    }
}

/*
 * Holds one tournament: its restriction, its boss and regular opponents, and an optional expiry.
 * Menus and battles derive what they need from these. The opponent count sets the entry cost and
 * selects the reward tables, and rewards are scaled by how far the current blade's top part level
 * sits below 5. GetOpponents turns the stored blades into the ordered battle list at the player's
 * level, with the boss last. Save and Load write and read the same named record fields, so the two
 * must change together.
 */
using System;
using UnityEngine;

public class Tournament
{
    /// <summary>
    /// Challenge slot number. MarkTournamentComplete treats 0 as the weekly tournament.
    /// </summary>
    public int id;

    public bool completed;

    public int nameVariant;

    public TournamentManager.RestrictionType restriction;

    public Ability.AbilityType requiredType;

    public string requiredSpirit;

    public int requiredLevel;

    public DateTime? expires;

    public BladeDescription boss;

    public BladeDescription[] opponents;

    public Tournament()
    {
    }

    public Tournament(SaveLoadManager.SaveLoadRecord record)
    {
        Load(record);
    }

    /// <summary>
    /// 2, 3 or 4 opponents cost 1000, 1500 or 2000; any other count costs nothing.
    /// </summary>
    public int entryCost
    {
        get
        {
            switch (opponents.Length)
            {
                case 2: return 1000;
                case 3: return 1500;
                case 4: return 2000;
            }
            return 0;
        }
    }

    /// <summary>
    /// Each level below 5 removes a twentieth of the base. With 4 opponents, first place (12000) at
    /// top level 3 gives 12000 − 2 × 600 = 10800. A level above 5 adds instead of removing.
    /// </summary>
    public int GetExperience(int place)
    {
        int rawExperience = GetRawExperience(place);
        int step = rawExperience / 20;
        int levelsBelowFive = 5 - PlayerSaveDataManager.Instance.GetBladeSlotTopPartLevel(PlayerSaveDataManager.Instance.CurrentBlade);
        return rawExperience - levelsBelowFive * step;
    }

    /// <summary>
    /// Places 1, 2 and 3 each have their own amount, and any other place gets the lowest one. An
    /// opponent count other than 2, 3 or 4 yields 0.
    /// </summary>
    private int GetRawExperience(int place)
    {
        switch (opponents.Length)
        {
            case 2:
                switch(place) {
                    case 1: return 7500;
                    case 2: return 4500;
                    case 3: return 2500;
                    default: return 500;
                }
            case 3:
                switch(place) {
                    case 1: return 10000;
                    case 2: return 6500;
                    case 3: return 4500;
                    default: return 1000;
                }
            case 4:
                switch(place) {
                    case 1: return 12000;
                    case 2: return 8500;
                    case 3: return 6500;
                    default: return 1500;
                }
        }
        return 0;
    }

    /// <summary>
    /// Scaled like GetExperience: first place with 3 opponents (8000) at top level 4 gives 8000 −
    /// 400 = 7600.
    /// </summary>
    public int GetPoints(int place)
    {
        int rawPoints = GetRawPoints(place);
        int step = rawPoints / 20;
        int levelsBelowFive = 5 - PlayerSaveDataManager.Instance.GetBladeSlotTopPartLevel(PlayerSaveDataManager.Instance.CurrentBlade);
        return rawPoints - levelsBelowFive * step;
    }

    private int GetRawPoints(int place)
    {
        switch (opponents.Length)
        {
            case 2:
                switch(place) {
                    case 1: return 4000;
                    case 2: return 2000;
                    case 3: return 1000;
                    default: return 100;
                }
            case 3:
                switch(place) {
                    case 1: return 8000;
                    case 2: return 4000;
                    case 3: return 1500;
                    default: return 300;
                }
            case 4:
                switch(place) {
                    case 1: return 15000;
                    case 2: return 6000;
                    case 3: return 2000;
                    default: return 500;
                }
        }
        return 0;
    }

    /// <summary>
    /// Built as boss name, restriction part, then name variant, joined by separator. Spirit and
    /// unrestricted tournaments add no restriction part. With separator " ", a level 3 restriction
    /// and variant 0, the title ends in " LEVEL 3 BATTLE".
    /// </summary>
    public string GenerateTitle(string separator)
    {
        string title = BladeManager.Instance.GetTopPartName(boss.Top.ObjectName).ToUpper();
        switch (restriction)
        {
            case TournamentManager.RestrictionType.Level:
                title = title + separator + "LEVEL " + requiredLevel;
                break;
            case TournamentManager.RestrictionType.BladeType:
                switch (requiredType)
                {
                    case Ability.AbilityType.ATTACK:
                        title = title + separator + "ATTACK";
                        break;
                    case Ability.AbilityType.DEFEND:
                        title = title + separator + "DEFENSE";
                        break;
                    case Ability.AbilityType.STAMINA:
                        title = title + separator + "STAMINA";
                        break;
                    default:
                        title = title + separator + "BALANCE";
                        break;
                }
                break;
        }
        title = title + separator + TournamentManager.Instance.GetNameVariant(nameVariant);
        return title;
    }

    /// <summary>
    /// Level text is built here, while blade-type texts come from translation tokens. An
    /// unrestricted tournament returns an empty string.
    /// </summary>
    public string GenerateRequirementDescription()
    {
        switch (restriction)
        {
            case TournamentManager.RestrictionType.Level:
                return "LVL " + requiredLevel + " BEYBLADE";

            case TournamentManager.RestrictionType.BladeType:
                switch (requiredType)
                {
                    case Ability.AbilityType.ATTACK:
                        return Translator.Instance.Token("tournament_requirement_attack");

                    case Ability.AbilityType.DEFEND:
                        return Translator.Instance.Token("tournament_requirement_defense");

                    case Ability.AbilityType.STAMINA:
                        return Translator.Instance.Token("tournament_requirement_stamina");

                    default:
                        return Translator.Instance.Token("tournament_requirement_balance");
                }

            case TournamentManager.RestrictionType.Spirit:
                return requiredSpirit.ToUpper();

            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Checked against the current blade slot, and an unrestricted tournament always passes. The
    /// spirit check compares the top part's name with requiredSpirit exactly, case included.
    /// </summary>
    public bool RequirementIsMet()
    {
        BladeDescription bladeDescription = PlayerSaveDataManager.Instance.GetBladeDescription(PlayerSaveDataManager.Instance.CurrentBlade);
        switch (restriction)
        {
            case TournamentManager.RestrictionType.Level:
                return bladeDescription.TopLevel >= requiredLevel;

            case TournamentManager.RestrictionType.BladeType:
                return bladeDescription.GetBladeType() == requiredType;

            case TournamentManager.RestrictionType.Spirit:
                return BladeManager.Instance.GetTopPartName(bladeDescription.Top.ObjectName) == requiredSpirit;

            default:
                return true;
        }
    }

    public BladeDescription[] GetOpponents()
    {
        return GetOpponents(PlayerSaveDataManager.Instance.GetBladeSlotTopPartLevel(PlayerSaveDataManager.Instance.CurrentBlade));
    }

    /// <summary>
    /// Returns opponents.Length + 1 blades with the boss last. The first opponent is one level
    /// below level, the fourth and later one above, and the rest at level, never below 1; the boss
    /// is one above. For level 1 and four opponents this gives 1, 1, 1, 2, then boss 2.
    /// </summary>
    public BladeDescription[] GetOpponents(int level)
    {
        BladeDescription[] leveled = new BladeDescription[opponents.Length + 1];
        for (int i = 0; i < opponents.Length; i++)
        {
            int opponentLevel = level;
            if (i == 0)
            {
                opponentLevel--;
            }
            if (i >= 3)
            {
                opponentLevel++;
            }
            opponentLevel = Mathf.Max(1, opponentLevel);
            leveled[i] = opponents[i].ChangeLevel(opponentLevel, level);
        }
        leveled[opponents.Length] = boss.ChangeLevel(level + 1, (opponents.Length < 5) ? level : (level + 1));
        return leveled;
    }

    public void Save(SaveLoadManager.SaveLoadRecord record)
    {
        record.GetSaveLoadField("Id", true).Integer = id;
        record.GetSaveLoadField("Completed", true).Boolean = completed;
        record.GetSaveLoadField("NameVariant", true).Integer = nameVariant;
        // The restriction goes through byte, matching the enum's underlying type; Load reverses
        // the same casts.
        record.GetSaveLoadField("Restriction", true).Integer = (byte)restriction;
        record.GetSaveLoadField("RequiredType", true).Integer = (int)requiredType;
        record.GetSaveLoadField("RequiredSpirit", true).String = requiredSpirit ?? string.Empty;
        record.GetSaveLoadField("RequiredLevel", true).Integer = requiredLevel;
        // Expires is written only when set, and HasExpiration tells Load whether to read it.
        record.GetSaveLoadField("HasExpiration", true).Boolean = expires.HasValue;
        if (expires.HasValue)
        {
            record.GetSaveLoadField("Expires", true).Date = expires.Value;
        }
        boss.Save(record.GetSaveLoadField("Boss", true));
        // Opponents are stored as Opponent0, Opponent1 and so on, after their count.
        record.GetSaveLoadField("OpponentCount", true).Integer = opponents.Length;
        for (int i = 0; i < opponents.Length; i++)
        {
            opponents[i].Save(record.GetSaveLoadField("Opponent" + i, true));
        }
    }

    public void Load(SaveLoadManager.SaveLoadRecord record)
    {
        SaveLoadManager.SaveLoadField idField = record.GetSaveLoadField("Id", true);
        if (idField != null)
        {
            id = idField.Integer;
        }
        completed = record.GetSaveLoadField("Completed", true).Boolean;
        nameVariant = record.GetSaveLoadField("NameVariant", true).Integer;
        restriction = (TournamentManager.RestrictionType)(byte)record.GetSaveLoadField("Restriction", true).Integer;
        // The stored int is cast straight to the ability enum.
        requiredType = (Ability.AbilityType)record.GetSaveLoadField("RequiredType", true).Integer;
        // A stored 0 is read back as BALANCED.
        if ((int)requiredType == 0)
        {
            requiredType = Ability.AbilityType.BALANCED;
        }
        requiredSpirit = record.GetSaveLoadField("RequiredSpirit", true).String;
        requiredLevel = record.GetSaveLoadField("RequiredLevel", true).Integer;
        // Without the expiration flag, expires keeps its current value, which is null on a fresh
        // instance.
        if (record.GetSaveLoadField("HasExpiration", true).Boolean)
        {
            expires = new DateTime?(record.GetSaveLoadField("Expires", true).Date);
        }
        boss = new BladeDescription(record.GetSaveLoadField("Boss", true));
        // The stored count sizes the array, so OpponentCount must match the Opponent fields that
        // Save wrote.
        opponents = new BladeDescription[record.GetSaveLoadField("OpponentCount", true).Integer];
        for (int i = 0; i < opponents.Length; i++)
        {
            opponents[i] = new BladeDescription(record.GetSaveLoadField("Opponent" + i, true));
        }
    }
}

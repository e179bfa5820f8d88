/*
 * Holds two fixed word lists and hands out entries by random or given index; the index is what
 * callers keep to rebuild a name later.
 */
using UnityEngine;
using System.Collections.Generic;

public class NameGeneratorUtility {
	public enum NameType {
		First,
		Second
	}

	private static List<string> firstNameList = new List<string>() {"Super", "Ultra", "Unstoppable", "Glorious", "Outstanding", "Divine", "Sensational", "Superb", "Marvelous", "Magnificent", "Smashing", "Epic", "Elite", "Dynamic", "Mighty", "Supreme", "Agile", "Rapid", "Mercurial", "Spry", "Swift", "Nimble", "Imperious", "Reigning", "Searing", "Scorching", "Dark", "Somber", "Obscure", "Brawling", "Hostile", "Resolute", "Ferocious", "Grim", "Black", "White", "Red", "Blue", "Dim", "Crimson", "Royal", "Vicious", "Vile", "Wicked", "Illustrious", "Superior", "Eminent", "Majestic", "Renowned", "Prime", "Howling", "Gleaming", "Luminous", "Glimmering", "Grand", "Vast", "Towering", "Enchanted", "Mysterious", "Mythical", "Legendary", "Astral", "Celestial", "Eternal", "Immortal", "Sublime", "Musing", "Pensive", "Mega", "Ephemeral", "Enduring", "Everlasting"};

    private static List<string> secondNameList = new List<string>() {"Ripper", "Scythe", "Sickle", "Blade", "Dagger", "Sabre", "Inferno", "Flare", "Blaze", "Magma", "Iron", "Destroyer", "Warrior", "Cannon", "Blaster", "Crystal", "Ore", "Ember", "Flame", "Hearth", "Force", "Fang", "Demon", "Devil", "Phantom", "Shadow", "Soul", "Specter", "Wraith", "Stallion", "Steed", "Nebula", "Vapor", "Aura", "Glory", "Halo", "Radiance", "Myth", "Thunder", "Smoke", "Frost", "Gloom", "Veil", "Mire", "Tungsten", "Emerald", "Poison", "Wrath", "Forest", "Mountain", "Peak", "Ridge", "Volcano", "Fury", "Valley", "Colossus", "Mammoth", "Titan", "Beast", "Dragon", "Phoenix", "Barbarian", "Deity", "Master", "Goddess", "Barrage", "Clash", "Vision", "Venom", "Viper", "Fairy", "Griffin", "Hydra"};

    /// <summary>
    /// Logs every entry that appears more than once within the same list. The set is cleared
    /// between lists, so a word found in both lists is not reported.
    /// </summary>
    public static void CheckForDuplicates() {
        HashSet<string> seenStrings = new HashSet<string>();

        bool passed = true;
        foreach (string str in firstNameList) {
            if (!seenStrings.Add(str)) {
                Debug.LogError("Duplicate first name: " + str);
                passed = false;
            }
        }
        seenStrings.Clear();

        foreach (string str in secondNameList) {
            if (!seenStrings.Add(str)) {
                Debug.LogError("Duplicate second name: " + str);
                passed = false;
            }
        }
    }

    public static string GetRandomFirstName(out int value) {
		// Unity's integer Random.Range excludes the upper bound, so value is a valid index from 0
		// to Count - 1 and is returned to the caller alongside the word.
		value = Random.Range(0, firstNameList.Count);
		return firstNameList[value];
	}
	
	public static string GetRandomSecondName(out int value) {
		value = Random.Range(0, secondNameList.Count);
		return secondNameList[value];
	}	

	public static string GetFirstName(int value) {
		// An index at or past Count yields "Unknown" instead of an out-of-range error.
		return value < firstNameList.Count ? firstNameList[value] : "Unknown";
	}

	public static string GetSecondName(int value) {
		return value < secondNameList.Count ? secondNameList[value] : "Unknown";
	}

	/// <summary>
	/// Returns the list itself, not a copy, so changes made through it alter what the random and
	/// indexed lookups return.
	/// </summary>
	public static List<string> FirstNameList {
		get {
			return firstNameList;
		}
	}

	public static List<string> SecondNameList {
		get {
			return secondNameList;
		}
	}
}

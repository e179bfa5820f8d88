using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Turns text keys into the player's language. Only English ships, in Resources/Strings.json beside
/// the program (one JSON object of key to text), so every language reads it. A key with no entry is
/// returned as it is.
/// </summary>
public class Translator
{
    private const string k_StringsFile = "Strings.json";

    private static Translator s_Instance;

    private Dictionary<string, string> mStrings;

    public Translator()
    {
    }

    public static Translator Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new Translator();
            }
            return s_Instance;
        }
    }

    public void SetLanguage(SystemLanguage language)
    {
        mStrings = null;
    }

    public string Token(string key)
    {
        if (mStrings == null)
        {
            mStrings = Load();
        }

        string text;
        if (mStrings.TryGetValue(key, out text))
        {
            return text;
        }
        return key;
    }

    private Dictionary<string, string> Load()
    {
        string path = Path.Combine(AppContext.BaseDirectory, "Resources", k_StringsFile);
        if (!File.Exists(path))
        {
            return new Dictionary<string, string>();
        }
        return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
    }
}

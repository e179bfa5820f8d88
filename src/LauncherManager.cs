/*
 * Keeps the launcher assets loaded from the Launchers resource folder and answers questions about
 * them. Initialize must be called before any other method, since every query reads the loaded
 * array. A launcher counts as unlocked through IsLauncherUnlocked, which weighs its time lock, the
 * player's saved unlocks and the asset's default flag in that order. GetLauncher builds a fresh
 * GameObject from the launcher's prefab under LaunchAssets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LauncherManager
{

    private Launcher[] mLaunchers;

    private static LauncherManager s_Instance;
    public static LauncherManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new LauncherManager();
            }
            return s_Instance;
        }
    }

    public void Initialize()
    {
        mLaunchers = Resources.LoadAll<Launcher>("Launchers");
    }

    public IEnumerable<Launcher> GetLaunchers()
    {
        return mLaunchers;
    }

    /// <summary>
    /// Returns a new instance for the first launcher with a matching id, or null when no id
    /// matches.
    /// </summary>
    public GameObject GetLauncher(int id)
    {
        for (int i = 0; i < mLaunchers.Length; ++i)
        {
            if (mLaunchers[i].Id == id)
            {
                return GameObject.Instantiate(Resources.Load("LaunchAssets/" + mLaunchers[i].Prefab)) as GameObject;
            }
        }

        return null;
    }

    public int GetNumUnlockedLaunchers()
    {
        int result = 0;

        foreach(Launcher launcher in mLaunchers)
        {
            if (IsLauncherUnlocked(launcher))
            {
                result++;
            }
        }

        return result;
    }

    public int GetNumLockedLaunchers()
    {
        int result = 0;

        foreach (Launcher launcher in mLaunchers)
        {
            // Checks only the saved unlock record, not the time lock or the default Unlocked flag
            // that IsLauncherUnlocked also weighs.
            if (!PlayerSaveDataManager.Instance.IsLauncherUnlocked(launcher.Id))
            {
                result++;
            }
        }

        return result;
    }

    /// <summary>
    /// Steps forward from the current launcher in array order, wrapping at the end, until it
    /// reaches an unlocked one. With ids 1, 2 and 3 all unlocked, current 3 gives 1. An unknown id
    /// starts the search at index 1. The loop ends only on an unlocked launcher, so at least one
    /// must be unlocked.
    /// </summary>
    public int GetNextUnlockedLauncherId(int currentId)
    {
        int result = 0;

        for (int i = 0; i < mLaunchers.Length; ++i)
        {
            if (mLaunchers[i].Id == currentId)
            {
                result = i;
                break;
            }
        }

        ++result;

        if (result >= mLaunchers.Length)
        {
            result = 0;
        }

        while(!IsLauncherUnlocked(mLaunchers[result]))
        {
            ++result;

            if (result >= mLaunchers.Length)
            {
                result = 0;
            }
        }

        return mLaunchers[result].Id;
    }

    private bool IsLauncherUnlocked(Launcher launcher)
    {
        // the time lock overrides other unlocking mechanisms
        if (launcher.Timelocked && !PlayerSaveDataManager.Instance.TimeUnlocked)
        {
            return false;
        }

        if (PlayerSaveDataManager.Instance.IsLauncherUnlocked(launcher.Id))
        {
            return true;
        }

        return launcher.Unlocked;
    }
    
    /// <summary>
    /// Lists ids whose asset is unlocked by default, in array order, ignoring the time lock and
    /// save data.
    /// </summary>
    public List<int> GetInitialUnlockedIds()
    {
        List<int> result = new List<int>();

        for (int i = 0; i < mLaunchers.Length; ++i)
        {
            if (mLaunchers[i].Unlocked)
            {
                result.Add(mLaunchers[i].Id);
            }
        }

        return result;
    }
}

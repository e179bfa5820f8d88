using System.Linq;
using UnityEngine;

/// <summary>
/// The arenas (ArenaDesc data from Resources/Arenas), which one is current, the arena's scene root,
/// and the floor the blades run on: a round bowl, lowest at the centre, rising to a rim.
/// </summary>
public class ArenaManager
{
    private const float k_ArenaRadius = 8.0f;
    private const float k_BowlDepth = 2.0f;

    private static ArenaManager s_Instance;

    private ArenaDesc[] mArenaDescs;
    private int mCurrentArenaId;
    private GameObject mArenaRoot;
    private GameObject mWBBALogo;

    public static ArenaManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new ArenaManager();
            }

            return s_Instance;
        }
    }

    /// <summary>
    /// The arena's scene object; hidden until ShowArena(true).
    /// </summary>
    public GameObject ArenaRoot
    {
        get { return mArenaRoot; }
    }

    public void Initialize()
    {
        mArenaDescs = Resources.LoadAll<ArenaDesc>("Arenas").OrderBy(a => a.Id).ToArray();
        mCurrentArenaId = mArenaDescs.Length > 0 ? mArenaDescs[0].Id : 0;

        mArenaRoot = new GameObject("Arena");
        mWBBALogo = new GameObject("WBBALogo");
        mWBBALogo.transform.SetParent(mArenaRoot.transform, false);
        mWBBALogo.SetActive(false);
        mArenaRoot.SetActive(false);
    }

    public ArenaDesc[] GetArenaDescs()
    {
        return mArenaDescs;
    }

    /// <summary>
    /// The arena with this id, or null.
    /// </summary>
    public ArenaDesc GetArenaDescs(int id)
    {
        for (int i = 0; i < mArenaDescs.Length; ++i)
        {
            if (mArenaDescs[i].Id == id)
            {
                return mArenaDescs[i];
            }
        }

        return null;
    }

    public void SetCurrentArena(int id)
    {
        mCurrentArenaId = id;
    }

    public int GetCurrentArenaId()
    {
        return mCurrentArenaId;
    }

    public string GetCurrentArenaName()
    {
        ArenaDesc desc = GetArenaDescs(mCurrentArenaId);
        return desc != null ? desc.ArenaName : string.Empty;
    }

    public void ShowArena(bool show)
    {
        mArenaRoot.SetActive(show);
    }

    public void ShowWBBALogo(bool show)
    {
        mWBBALogo.SetActive(show);
    }

    /// <summary>
    /// The arena's entrance animation; nothing is drawn here.
    /// </summary>
    public void PlayIntroAnim(float time)
    {
    }

    public float GetArenaRadius()
    {
        return k_ArenaRadius;
    }

    /// <summary>
    /// The floor: depth * (r / R)^2 inside the rim, flat at the rim's height outside it.
    /// </summary>
    public float GetGroundYValueAtLocation(Vector3 location)
    {
        float radiusSq = Mathf.Min(location.x * location.x + location.z * location.z, k_ArenaRadius * k_ArenaRadius);
        return k_BowlDepth * radiusSq / (k_ArenaRadius * k_ArenaRadius);
    }

    public Vector3 GetGroundNormalAtLocation(Vector3 location)
    {
        if (location.x * location.x + location.z * location.z >= k_ArenaRadius * k_ArenaRadius)
        {
            return Vector3.up;
        }

        // The slope of the bowl is 2 * depth * (x, z) / R^2.
        float slope = 2.0f * k_BowlDepth / (k_ArenaRadius * k_ArenaRadius);
        return new Vector3(-slope * location.x, 1.0f, -slope * location.z).normalized;
    }
}

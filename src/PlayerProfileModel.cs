using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serves the profile icon sprites by icon id, loaded from Resources/UI/ProfileIcons/Icon{id} on
/// first use. An icon with no art gives null, which leaves the image blank.
/// </summary>
public class PlayerProfileModel
{
    public const string kIconPath = "UI/ProfileIcons/Icon";

    private static PlayerProfileModel s_Instance;

    private Dictionary<int, Sprite> mIcons = new Dictionary<int, Sprite>();

    public PlayerProfileModel()
    {
    }

    public static PlayerProfileModel Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new PlayerProfileModel();
            }
            return s_Instance;
        }
    }

    public void Initialize()
    {
        mIcons.Clear();
    }

    public Sprite GetIconById(int id)
    {
        Sprite icon;
        if (!mIcons.TryGetValue(id, out icon))
        {
            icon = Resources.Load<Sprite>(kIconPath + id);
            mIcons[id] = icon;
        }
        return icon;
    }
}

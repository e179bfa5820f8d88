/// <summary>
/// The arena accessories the player can own. Owned accessories are kept in the player's save
/// (PlayerSaveDataManager.UnlockAccessory); this manager only needs starting.
/// </summary>
public class AccessoryManager
{
    private static AccessoryManager s_Instance;

    public AccessoryManager()
    {
    }

    public static AccessoryManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new AccessoryManager();
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// Nothing to load: the manager holds no state of its own yet.
    /// </summary>
    public void Initialize()
    {
    }
}

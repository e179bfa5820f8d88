/// <summary>
/// The timed buffs a blade can carry in battle. No buff is applied yet, so the manager
/// only needs starting.
/// </summary>
public class BuffManager
{
    private static BuffManager s_Instance;

    public BuffManager()
    {
    }

    public static BuffManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new BuffManager();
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

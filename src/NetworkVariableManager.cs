/// <summary>
/// Keeps the values both peers of a match share, frame by frame, and resets them when the players
/// are synced. No system of the game declares a shared value yet, so there is nothing to keep: the
/// calls below have no work to do.
/// </summary>
public class NetworkVariableManager
{
    private static NetworkVariableManager s_Instance;

    public static NetworkVariableManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new NetworkVariableManager();
            }
            return s_Instance;
        }
    }

    public void Initialize()
    {
    }

    public void Update(float dTime)
    {
    }

    /// <summary>
    /// Called when the frame counters restart, so both peers start their shared values together.
    /// </summary>
    public void ResetAndSync()
    {
    }

    /// <summary>
    /// Called after each fixed step to drop the values of frames no peer can still ask for.
    /// </summary>
    public void CleanOldFrames()
    {
    }
}

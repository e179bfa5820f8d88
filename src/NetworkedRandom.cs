/// <summary>
/// The random numbers both peers of a match would draw alike. Nothing in the game draws from it yet,
/// so Initialize has nothing to set up.
/// </summary>
public class NetworkedRandom
{
    private static NetworkedRandom s_Instance;

    public static NetworkedRandom Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new NetworkedRandom();
            }
            return s_Instance;
        }
    }

    public void Initialize()
    {
    }
}

/// <summary>
/// The random numbers both peers of a match draw alike: each seeds it from the name of the room they
/// share when the players are synced, so the same draws in the same order give the same numbers on
/// both devices (the launch powers of each round).
/// </summary>
public class NetworkedRandom
{
    private static NetworkedRandom s_Instance;

    private System.Random mRandom = new System.Random(0);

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
        mRandom = new System.Random(0);
    }

    /// <summary>
    /// Restarts the numbers from a key both peers know. The hash is spelled out, as string hash codes
    /// differ between processes.
    /// </summary>
    public void Seed(string key)
    {
        int seed = 17;
        foreach (char c in key)
        {
            seed = seed * 31 + c;
        }
        mRandom = new System.Random(seed);
    }

    /// <summary>
    /// A number from min to max.
    /// </summary>
    public float Range(float min, float max)
    {
        return min + (float)mRandom.NextDouble() * (max - min);
    }
}

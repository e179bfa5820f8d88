/// <summary>
/// Holds the clock that visual effects run on, so they follow the game's time multiplier.
/// </summary>
public class VFXEffectManager
{
    private static VFXEffectManager s_Instance;

    private System.Func<float> mSimulationTime;

    public static VFXEffectManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new VFXEffectManager();
            }

            return s_Instance;
        }
    }

    public void SetSimulationTimeDelegate(System.Func<float> simulationTime)
    {
        mSimulationTime = simulationTime;
    }

    /// <summary>
    /// The effects' step this frame.
    /// </summary>
    public float GetDeltaTime()
    {
        return mSimulationTime();
    }
}

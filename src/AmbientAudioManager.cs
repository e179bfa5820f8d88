/// <summary>
/// The ambient sound bed under the music. There is no audio device here, so it keeps the volume and
/// the mute flag; nothing sounds.
/// </summary>
public class AmbientAudioManager
{
    private static AmbientAudioManager s_Instance;

    public bool Mute;

    public float Volume = 1f;

    public AmbientAudioManager()
    {
    }

    public static AmbientAudioManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new AmbientAudioManager();
            }
            return s_Instance;
        }
    }

    public void Play(string ambience, bool loop)
    {
    }

    /// <summary>
    /// `fade` would let the bed fade out; with nothing sounding it simply stops.
    /// </summary>
    public void Stop(bool fade)
    {
    }
}

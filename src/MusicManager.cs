/// <summary>
/// The music track. There is no audio device here, so it keeps the volume and the mute flag;
/// nothing sounds.
/// </summary>
public class MusicManager
{
    private static MusicManager s_Instance;

    public bool Mute;

    public float Volume = 1f;

    public MusicManager()
    {
    }

    public static MusicManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new MusicManager();
            }
            return s_Instance;
        }
    }

    public void Play(string track, bool loop = true)
    {
    }

    public void Stop()
    {
    }
}

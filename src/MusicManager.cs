/// <summary>
/// The music track. There is no audio device here, so it keeps the track asked for, whether it
/// loops, the volume and the mute flag; nothing sounds.
/// </summary>
public class MusicManager
{
    private static MusicManager s_Instance;

    private string mCurrentTrack;
    private bool mLoop;
    private bool mPlaying;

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
        mCurrentTrack = track;
        mLoop = loop;
        mPlaying = true;
    }

    public void Stop()
    {
        mPlaying = false;
    }
}

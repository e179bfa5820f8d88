/// <summary>
/// Plays sound cues by path. There is no audio device here, so it only hands each cue started an
/// id; nothing sounds.
/// </summary>
public class AudioManager
{
    private static AudioManager s_Instance;

    private int mNextCueId;

    public AudioManager()
    {
    }

    public static AudioManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new AudioManager();
            }
            return s_Instance;
        }
    }

    public void SetVolume(AudioCue.CueType type, float volume)
    {
    }

    /// <summary>
    /// Pitch of the PitchEffect cues; TimingManager sets it to the game speed every step.
    /// </summary>
    public void SetPitch(float pitch)
    {
    }

    /// <summary>
    /// Starts the cue at `path` after `delayMs` milliseconds and returns its id. `oneShot` marks a
    /// cue that plays once over whatever else is playing.
    /// </summary>
    public int PlayCue(string path, int delayMs = 0, bool oneShot = false)
    {
        mNextCueId++;
        return mNextCueId;
    }
}

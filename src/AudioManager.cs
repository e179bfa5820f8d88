using System.Collections.Generic;

/// <summary>
/// Plays sound cues by path. There is no audio device here, so it keeps what a player would need:
/// the volume of each cue type, the pitch, and the cues started (each gets an id); nothing sounds.
/// </summary>
public class AudioManager
{
    private static AudioManager s_Instance;

    private Dictionary<AudioCue.CueType, float> mVolumes = new Dictionary<AudioCue.CueType, float>();
    private float mPitch = 1f;
    private int mNextCueId;
    private string mLastCuePath;

    public AudioManager()
    {
        mVolumes[AudioCue.CueType.Music] = 1f;
        mVolumes[AudioCue.CueType.Effect] = 1f;
        mVolumes[AudioCue.CueType.PitchEffect] = 1f;
        mVolumes[AudioCue.CueType.UI] = 1f;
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
        mVolumes[type] = volume;
    }

    /// <summary>
    /// Pitch of the PitchEffect cues; TimingManager sets it to the game speed every step.
    /// </summary>
    public void SetPitch(float pitch)
    {
        mPitch = pitch;
    }

    /// <summary>
    /// Starts the cue at `path` after `delayMs` milliseconds and returns its id. `oneShot` marks a
    /// cue that plays once over whatever else is playing.
    /// </summary>
    public int PlayCue(string path, int delayMs = 0, bool oneShot = false)
    {
        mNextCueId++;
        mLastCuePath = path;
        return mNextCueId;
    }
}

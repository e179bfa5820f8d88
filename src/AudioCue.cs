/// <summary>
/// A sound cue that AudioManager plays by its Resources path. Cues are grouped by CueType, and
/// each type has its own volume.
/// </summary>
public class AudioCue
{
    public enum CueType
    {
        Music,
        Effect,
        PitchEffect,
        UI
    }
}

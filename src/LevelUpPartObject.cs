/// <summary>
/// What the avatar-track level-up screen shows of a part that reached a new level: its name, its
/// kind and the level it reached.
/// </summary>
public class LevelUpPartObject
{
    public string PartName;
    public BladeManager.BladePartType PartType;
    public int Level;

    public LevelUpPartObject(BladePart part)
    {
        PartName = part.PartName;
        PartType = part.GetBladePartId().PartType;
        Level = part.Level;
    }
}

/// <summary>
/// What the avatar-track level-up screen shows of a part that reached a new level: the part, its
/// name, its kind and the level it reached.
/// </summary>
public class LevelUpPartObject
{
    public BladePart Part;
    public string PartName;
    public BladeManager.BladePartType PartType;
    public int Level;

    public LevelUpPartObject(BladePart part)
    {
        Part = part;
        PartName = part.PartName;
        PartType = part.GetBladePartId().PartType;
        Level = part.Level;
    }
}

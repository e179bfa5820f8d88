/// <summary>
/// Switch-strike (SST) ability of a layer or driver. NONE marks a part without one.
/// </summary>
public static class SSTPartAbility
{
    public enum SST_Ability
    {
        NONE = 0,
    }
}

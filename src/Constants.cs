/// <summary>
/// Shared game constants. SwitchAbility names the switch-strike values that the store compares a
/// part's SwitchStrikeAbility against (the same values as SSTPartAbility.SST_Ability).
/// </summary>
public static class Constants
{
    public static class SwitchAbility
    {
        public const SSTPartAbility.SST_Ability NONE = SSTPartAbility.SST_Ability.NONE;
    }
}

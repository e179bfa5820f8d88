/// <summary>
/// The region shown on a player's profile; saved as an int and sent as a byte.
/// </summary>
public enum ProfileRegion
{
    NONE = 0
}

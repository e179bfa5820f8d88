/// <summary>
/// The WBBA event picked in the battle menu; None when no event is picked.
/// </summary>
public enum WBBATournamentType
{
    None = 0
}

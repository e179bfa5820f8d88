/// <summary>
/// The WBBA event picked in the battle menu; None when no event is picked. Stored as an int in a
/// run's record. Each event's length and battles are in WBBATournamentManager.
/// </summary>
public enum WBBATournamentType
{
    None = 0,
    Daily,
    Weekly
}

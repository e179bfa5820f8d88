using System.IO;

/// <summary>
/// A pending invitation to a league: the league's server id and the profile of the player who sent
/// it.
/// </summary>
public class LeagueInvite
{
    public LeagueInvite()
    {
        LeagueId = string.Empty;
        Player = new ProfileInfo();
    }

    public string LeagueId { get; set; }

    public ProfileInfo Player { get; set; }

    public void Save(BinaryWriter writer)
    {
        writer.Write(LeagueId ?? string.Empty);
        (Player ?? new ProfileInfo()).Save(writer);
    }

    public void Load(BinaryReader reader)
    {
        LeagueId = reader.ReadString();
        Player = new ProfileInfo();
        Player.Load(reader);
    }
}

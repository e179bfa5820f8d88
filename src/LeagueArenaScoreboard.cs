/*
 * Saves a scoreboard as the arena id, then the player count, then each player's own record; Load
 * reads them back in that order.
 */
using System.IO;

/// <summary>
/// The points the members of a league scored in one arena, best first.
/// </summary>
public class LeagueArenaScoreboard
{
    public LeagueArenaScoreboard()
    {
        // An empty array rather than null, so a new board saves a count of 0.
        Players = new LeaguePlayer[0];
    }

    public int ArenaId { get; set; }

    public LeaguePlayer[] Players { get; set; }

    public void Save(BinaryWriter writer)
    {
        writer.Write(ArenaId);
        writer.Write(Players.Length);
        foreach (var player in Players)
        {
            player.Save(writer);
        }
    }

    public void Load(BinaryReader reader)
    {
        ArenaId = reader.ReadInt32();
        Players = new LeaguePlayer[reader.ReadInt32()];
        for (var i = 0; i < Players.Length; ++i)
        {
            // Each slot gets a fresh player for Load to fill.
            Players[i] = new LeaguePlayer();
            Players[i].Load(reader);
        }
    }
}

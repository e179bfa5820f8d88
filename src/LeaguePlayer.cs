using System.IO;

/// <summary>
/// One member of a league and their points. A member who was invited and has not yet accepted is
/// not active: the scoreboard lists them as waiting.
/// </summary>
public class LeaguePlayer
{
    public LeaguePlayer()
    {
        Player = new ProfileInfo();
        IsActive = true;
    }

    public LeaguePlayer(ProfileInfo player, int score)
    {
        Player = player;
        Score = score;
        IsActive = true;
    }

    public ProfileInfo Player { get; set; }

    public int Score { get; set; }

    public bool IsActive { get; set; }

    public void Save(BinaryWriter writer)
    {
        (Player ?? new ProfileInfo()).Save(writer);
        writer.Write(Score);
        writer.Write(IsActive);
    }

    public void Load(BinaryReader reader)
    {
        Player = new ProfileInfo();
        Player.Load(reader);
        Score = reader.ReadInt32();
        IsActive = reader.ReadBoolean();
    }
}

// Stands in for PUN classic's RoomOptions, TypedLobby and RaiseEventOptions (global namespace).
// The game only ever passes null for the lobby and the event options.
public class RoomOptions
{
    /// <summary>Most players the room takes; 0 means no limit.</summary>
    public byte MaxPlayers;

    /// <summary>A room that is not visible is never picked by JoinRandomRoom, only joined by name.</summary>
    public bool IsVisible = true;
}

public class TypedLobby
{
}

public class RaiseEventOptions
{
}

/// <summary>
/// Where a friendship stands. Friends is an accepted friendship; CONFIRMED and Sent name the same
/// value, as ChatServer and the league screens call it. IncomingRequest waits on this player's answer
/// and WaitingOnResponse on the other player's. Saved in one byte.
/// </summary>
public enum FriendState : byte
{
	Friends = 0,
	CONFIRMED = Friends,
	Sent = Friends,
	IncomingRequest = 1,
	WaitingOnResponse = 2
}

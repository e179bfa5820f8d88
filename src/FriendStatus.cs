/// <summary>
/// What a player is doing, as the chat shows it to friends. It travels as an int, so the first
/// three match the chat's own statuses: 0 offline, 1 invisible, 2 online.
/// </summary>
public enum FriendStatus
{
	Offline = 0,
	Invisible = 1,
	Online = 2,
	InBattle = 3,
	InTournament = 4,
	InMultiplayer = 5
}

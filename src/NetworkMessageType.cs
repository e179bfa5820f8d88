/// <summary>
/// The id of every network message the game sends, one set for the whole game:
/// NetworkMessageIDs.ID and NetworkMessageManager.MessageType give the same values as ints.
/// NetworkConnectionManager keeps -1000 and -2000 for its own messages, so none is used here.
/// </summary>
public enum NetworkMessageType
{
	STATECHANGE = 1,
	STARTMULTIPLAYERGAME = 2,
	CLASH_UPDATE = 3,
	CLASH_OVER = 4,
	CREATE_BLADE = 100,
	POWERUP_CREATION = 101,
	POWERUP_COLLECTION = 102,
	ACTIVATE_ABILITY = 103,
	SLING_SHOCK = 104,
	SWITCH_BLADE = 105,
	START_AI_SCENARIO = 106,
	CREATE_PROJECTILE = 107,
	PLAYER_INFO = 108
}

/// <summary>
/// The message ids BladeManager uses, as int constants so they pass straight to
/// NetworkMessageManager. The values are those of NetworkMessageType.
/// </summary>
public class NetworkMessageIDs
{
	public static class ID
	{
		public const int STATE_CHANGE = (int)NetworkMessageType.STATECHANGE;
		public const int CREATE_BLADE = (int)NetworkMessageType.CREATE_BLADE;
	}
}

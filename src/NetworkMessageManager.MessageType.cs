public partial class NetworkMessageManager
{
	/// <summary>
	/// The message ids PowerUpManager uses, as int constants. The values are those of
	/// NetworkMessageType.
	/// </summary>
	public static class MessageType
	{
		public const int PowerUpCreation = (int)NetworkMessageType.POWERUP_CREATION;
		public const int PowerUpCollection = (int)NetworkMessageType.POWERUP_COLLECTION;
	}
}

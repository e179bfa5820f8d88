using UnityEngine;

/// <summary>
/// Sent by the server when it syncs the players: the client sets its frame counter this many frames
/// behind the server's.
/// </summary>
public class SyncPlayersMessage : NetworkMessageBase
{
	public int mFrameDelay;

	public SyncPlayersMessage()
	{

	}

	public SyncPlayersMessage( int frameDelay )
	{
		mFrameDelay = frameDelay;
	}

	public override NetworkMessageBase CreateMessageInstance ()
	{
		return new SyncPlayersMessage ();
	}

	public override int GetDataSize ()
	{
		return NetworkMessageBase.IntSize ();
	}

	public override void WriteData(byte[] data, ref int offset )
	{
		NetworkMessageBase.WriteInt ( mFrameDelay, data, ref offset );
	}

	public override void ReadData(byte[] data, ref int offset )
	{
		mFrameDelay = NetworkMessageBase.ReadInt ( data, ref offset );
	}
}

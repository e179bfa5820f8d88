/*
 * Sends one int as a network message: WriteData writes mValue at the shared offset, and ReadData
 * reads it back from the same place.
 */
using UnityEngine;

/// <summary>
/// A message carrying one int, such as the heartbeat's frame number.
/// </summary>
public class GenericIntMessage : NetworkMessageBase
{
	public int mValue;

	public GenericIntMessage()
	{

	}

	public GenericIntMessage( int value )
	{
		mValue = value;
	}

	public override NetworkMessageBase CreateMessageInstance ()
	{
		// This leaves mValue at 0 until ReadData sets it.
		return new GenericIntMessage ();
	}

	public override int GetDataSize ()
	{
		return NetworkMessageBase.IntSize ();
	}

	public override void WriteData(byte[] data, ref int offset )
	{
		NetworkMessageBase.WriteInt ( mValue, data, ref offset );
	}

	public override void ReadData(byte[] data, ref int offset )
	{
		mValue = NetworkMessageBase.ReadInt ( data, ref offset );
	}
}

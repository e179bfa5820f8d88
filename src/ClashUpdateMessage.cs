/*
 * Packs a player id and a value into one byte each. Both keep only their low 8 bits, so a value of
 * 300 arrives as 44.
 */
using UnityEngine;


public class ClashUpdateMessage : NetworkMessageBase 
{
	public int mPlayerId;
	public int mValue;

	public ClashUpdateMessage()
	{


	}

	public ClashUpdateMessage( int playerId, int value )
	{
		mPlayerId = playerId;
		mValue = value;
	}


	/// <summary>
	/// Creates the instance of the message for Reading.
	/// </summary>
	/// <returns>The message instance.</returns>
	public override NetworkMessageBase CreateMessageInstance ()
	{
		return new ClashUpdateMessage();
	}

	/// <summary>
	/// Returns the size of all Member Variables
	/// </summary>
	public override int GetDataSize ()
	{
		return 2;
	}


	/// <summary>
	/// Both bytes are placed relative to the starting offset, and offset itself is not moved.
	/// </summary>
	public override void WriteData(byte[] data, ref int offset )
	{
		data [offset] = (byte)mPlayerId;
		data [offset + 1] = (byte)mValue;
	}

	public override void ReadData(byte[] data, ref int offset )
	{
		mPlayerId = data [offset];
		mValue = data [offset + 1];
	}
}

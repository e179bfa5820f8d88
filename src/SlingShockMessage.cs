/*
 * Sends a single player id as one byte, written at offset without moving offset, so ids above 255
 * keep only their low 8 bits.
 */
using UnityEngine;

public class SlingShockMessage : NetworkMessageBase 
{
	public int mPlayerId;

	public SlingShockMessage()
	{
		
		
	}
	
	public SlingShockMessage( int playerId )
	{
		mPlayerId = playerId;
	}
	

	public override NetworkMessageBase CreateMessageInstance ()
	{
		return new SlingShockMessage();
	}
	
	public override int GetDataSize ()
	{
		return 1;
	}
	
	public override void WriteData(byte[] data, ref int offset )
	{
		data [offset] = (byte)mPlayerId;
	}
	
	public override void ReadData(byte[] data, ref int offset )
	{
		mPlayerId = data [offset];
	}
}

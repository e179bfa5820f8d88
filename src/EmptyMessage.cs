/*
 * Carries no payload: GetDataSize is zero and both serializers do nothing. Only the 8-byte header
 * goes over the wire, and the player id and value set by the constructor never leave the local
 * instance.
 */
using UnityEngine;


public class EmptyMessage : NetworkMessageBase 
{
	public int mPlayerId;
	public int mValue;
	
	public EmptyMessage()
	{
		
		
	}
	
	public EmptyMessage( int playerId, int value )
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
		return new EmptyMessage();
	}
	
	/// <summary>
	/// Returns the size of all Member Variables
	/// </summary>
	public override int GetDataSize ()
	{
		return 0;
	}
	
	
	public override void WriteData(byte[] data, ref int offset )
	{
	}
	
	public override void ReadData(byte[] data, ref int offset )
	{
	}
}

/*
 * Sends one player id packed into a single byte, so any id above 255 keeps only its low 8 bits
 * when cast.
 */
using UnityEngine;


public class ClashOverMessage : NetworkMessageBase 
{
	public int mPlayerId;
	
	public ClashOverMessage()
	{
		
		
	}
	
	public ClashOverMessage( int playerId )
	{
		mPlayerId = playerId;
	}
	
	
	/// <summary>
	/// Creates the instance of the message for Reading.
	/// </summary>
	/// <returns>The message instance.</returns>
	public override NetworkMessageBase CreateMessageInstance ()
	{
		return new ClashOverMessage();
	}
	
	/// <summary>
	/// Returns the size of all Member Variables
	/// </summary>
	public override int GetDataSize ()
	{
		return 1;
	}
	
	
	/// <summary>
	/// Writes one byte at offset and leaves offset as it was, which matches the single byte
	/// reported by GetDataSize.
	/// </summary>
	public override void WriteData(byte[] data, ref int offset )
	{
		data [offset] = (byte)mPlayerId;
	}
	
	public override void ReadData(byte[] data, ref int offset )
	{
		mPlayerId = data [offset];
	}
}

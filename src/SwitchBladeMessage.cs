/*
 * Carries a blade id and one switch value each for the top, middle and bottom parts. All four are
 * single bytes, so the message body is always 4 bytes.
 */
using UnityEngine;

public class SwitchBladeMessage : NetworkMessageBase 
{
	public byte mBladeId;
	public byte mTopSwitch;
	public byte mMiddleSwitch;
	public byte mBottomSwitch;
	
	public SwitchBladeMessage ()
	{
		
	}
	
	/// <summary>
	/// The int arguments are cast to byte, so each keeps only its low 8 bits: 256 arrives as 0 and
	/// 257 as 1.
	/// </summary>
	public SwitchBladeMessage ( int bladeId, int topSwitch, int middleSwitch, int bottomSwitch )
	{
		mBladeId = (byte)bladeId;
		mTopSwitch = (byte)topSwitch;
		mMiddleSwitch = (byte)middleSwitch;
		mBottomSwitch = (byte)bottomSwitch;
	}
	
	/// <summary>
	/// Creates the instance of the message for Reading.
	/// </summary>
	/// <returns>The message instance.</returns>
	public override NetworkMessageBase CreateMessageInstance ()
	{
		return new SwitchBladeMessage ();
	}
	
	/// <summary>
	/// Returns the size of all Member Variables
	/// </summary>
	public override int GetDataSize ()
	{
		// One byte for each of the four fields, matching the four WriteByte calls below.
		return 4;
	}
	
	
	public override void WriteData(byte[] data, ref int offset )
	{
		NetworkMessageBase.WriteByte (mBladeId, data, ref offset);
		NetworkMessageBase.WriteByte (mTopSwitch, data, ref offset);
		NetworkMessageBase.WriteByte (mMiddleSwitch, data, ref offset);
		NetworkMessageBase.WriteByte (mBottomSwitch, data, ref offset);
	}
	
	public override void ReadData(byte[] data, ref int offset )
	{
		mBladeId = NetworkMessageBase.ReadByte ( data, ref offset );
		mTopSwitch = NetworkMessageBase.ReadByte ( data, ref offset );
		mMiddleSwitch = NetworkMessageBase.ReadByte ( data, ref offset );
		mBottomSwitch = NetworkMessageBase.ReadByte ( data, ref offset );
	}
}

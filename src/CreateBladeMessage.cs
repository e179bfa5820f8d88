/*
 * Describes a blade assembled from top, middle and bottom parts, plus an upgrade level for each
 * part. The blade id and levels travel as single bytes. Each part travels as its object name
 * string followed by a variant byte. ReadData rebuilds each BladePartId with a fixed part type
 * (TOP, MIDDLE or BOTTOM), because the type is not sent.
 */
using UnityEngine;

public class CreateBladeMessage : NetworkMessageBase 
{
	/// <summary>
	/// These fields are bytes, so the constructors truncate any id or level above 255 to its low 8
	/// bits.
	/// </summary>
	public byte mBladeId;
	public byte mTopLevel;
	public byte mMiddleLevel;
	public byte mBottomLevel;
	
	public BladePartId mTopId;
	public BladePartId mMiddleId;
	public BladePartId mBottomId;

	public CreateBladeMessage ()
	{

	}

	/// <summary>
	/// Unpacks a BladeDescription into the part ids and levels and passes them to the full
	/// constructor.
	/// </summary>
	public CreateBladeMessage ( int bladeId, BladeDescription description )
		:this( bladeId, description.Top, description.Middle, description.Bottom, description.TopLevel, description.MiddleLevel, description.BottomLevel )
	{
	}

	public CreateBladeMessage ( int bladeId, BladePartId topId, BladePartId middleId, BladePartId bottomId, int topLevel, int middleLevel, int bottomLevel  )
	{
		mBladeId = (byte)bladeId;
		mTopId = topId;
		mMiddleId = middleId;
		mBottomId = bottomId;
		mTopLevel = (byte)topLevel;
		mMiddleLevel = (byte)middleLevel;
		mBottomLevel = (byte)bottomLevel;
	}

	/// <summary>
	/// Creates the instance of the message for Reading.
	/// </summary>
	/// <returns>The message instance.</returns>
	public override NetworkMessageBase CreateMessageInstance ()
	{
		return new CreateBladeMessage ();
	}

	/// <summary>
	/// Returns the size of all Member Variables
	/// </summary>
	public override int GetDataSize ()
	{
		// The 4 counts the blade id and three level bytes. Each StringSize term is followed by 1
		// for that part's variant byte. This total changes with the length of the three part
		// names.
		return 4 + NetworkMessageBase.StringSize( mTopId.ObjectName ) + 1 + NetworkMessageBase.StringSize( mMiddleId.ObjectName ) + 1 + NetworkMessageBase.StringSize( mBottomId.ObjectName ) + 1;
	}
	
	
	/// <summary>
	/// The layout is four header bytes, then three name-and-variant pairs in top, middle, bottom
	/// order. ReadData reads them back in the same order.
	/// </summary>
	public override void WriteData(byte[] data, ref int offset )
	{
		NetworkMessageBase.WriteByte (mBladeId, data, ref offset);
		NetworkMessageBase.WriteByte (mTopLevel, data, ref offset);
		NetworkMessageBase.WriteByte (mMiddleLevel, data, ref offset);
		NetworkMessageBase.WriteByte (mBottomLevel, data, ref offset);
		NetworkMessageBase.WriteString ( mTopId.ObjectName, data, ref offset );
		NetworkMessageBase.WriteByte ((byte)mTopId.VariantId, data, ref offset);
		NetworkMessageBase.WriteString ( mMiddleId.ObjectName, data, ref offset );
		NetworkMessageBase.WriteByte ((byte)mMiddleId.VariantId, data, ref offset);
		NetworkMessageBase.WriteString ( mBottomId.ObjectName, data, ref offset );
		NetworkMessageBase.WriteByte ((byte)mBottomId.VariantId, data, ref offset);
	}
	
	public override void ReadData(byte[] data, ref int offset )
	{
		mBladeId = NetworkMessageBase.ReadByte ( data, ref offset );
		mTopLevel = NetworkMessageBase.ReadByte ( data, ref offset );
		mMiddleLevel = NetworkMessageBase.ReadByte ( data, ref offset );
		mBottomLevel = NetworkMessageBase.ReadByte ( data, ref offset );
		// C# evaluates arguments left to right, so the name string is read before its variant
		// byte, matching the write order.
		mTopId = new BladePartId ( NetworkMessageBase.ReadString ( data, ref offset ), NetworkMessageBase.ReadByte ( data, ref offset ), BladeManager.BladePartType.TOP );
		mMiddleId = new BladePartId ( NetworkMessageBase.ReadString ( data, ref offset ), NetworkMessageBase.ReadByte ( data, ref offset ), BladeManager.BladePartType.MIDDLE );
		mBottomId = new BladePartId ( NetworkMessageBase.ReadString ( data, ref offset ), NetworkMessageBase.ReadByte ( data, ref offset ), BladeManager.BladePartType.BOTTOM );
	}
}

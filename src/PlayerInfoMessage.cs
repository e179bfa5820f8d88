/*
 * Sends a player's blade setup together with profile details. The blade part comes first: id,
 * three levels and three name-and-variant pairs, the same layout as CreateBladeMessage. It is
 * followed by two shorts, several ints, a region byte and the icon color as four bytes. ReadData
 * rebuilds a new ProfileInfo from these fields in the same order they were written.
 */
using UnityEngine;

public class PlayerInfoMessage : NetworkMessageBase {
	/// <summary>
	/// These are bytes on the wire, so the constructor keeps only the low 8 bits of the blade id
	/// and levels.
	/// </summary>
	public byte mBladeId;
	public byte mTopLevel;
	public byte mMiddleLevel;
	public byte mBottomLevel;

	public BladePartId mTopId;
	public BladePartId mMiddleId;
	public BladePartId mBottomId;

	/// <summary>
	/// This must be non-null before WriteData, which reads its fields directly.
	/// </summary>
	public ProfileInfo mProfileInfo;

	public PlayerInfoMessage()
	{}

	public PlayerInfoMessage ( ProfileInfo profileInfo, int bladeId, BladePartId topId, BladePartId middleId, BladePartId bottomId, int topLevel, int middleLevel, int bottomLevel  )
	{
		mBladeId = (byte)bladeId;
		mTopId = topId;
		mMiddleId = middleId;
		mBottomId = bottomId;
		mTopLevel = (byte)topLevel;
		mMiddleLevel = (byte)middleLevel;
		mBottomLevel = (byte)bottomLevel;
		mProfileInfo = profileInfo;
	}

	/// <summary>
	/// Creates the instance of the message for Reading.
	/// </summary>
	/// <returns>The message instance.</returns>
	public override NetworkMessageBase CreateMessageInstance ()
	{
		return new PlayerInfoMessage ();
	}

	/// <summary>
	/// Returns the size of all Member Variables
	/// </summary>
	public override int GetDataSize ()
	{
		//COLOR AS 4 BYTES
		return NetworkMessageBase.ByteSize()*4 + NetworkMessageBase.StringSize( mTopId.ObjectName ) + 1 + NetworkMessageBase.StringSize( mMiddleId.ObjectName ) + 1 + NetworkMessageBase.StringSize( mBottomId.ObjectName ) + 1 + 25;
	}


	/// <summary>
	/// The blade portion matches CreateBladeMessage byte for byte. The profile fields follow.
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

		// Region is narrowed to one byte and the icon is written as an int, so Region values above
		// 255 do not survive the round trip.
		NetworkMessageBase.WriteShort ( mProfileInfo.Tumbler1, data, ref offset );
		NetworkMessageBase.WriteShort ( mProfileInfo.Tumbler2, data, ref offset );
		NetworkMessageBase.WriteInt ( mProfileInfo.Suffix, data, ref offset );
		NetworkMessageBase.WriteInt ( mProfileInfo.BeymasterPoints, data, ref offset );
		NetworkMessageBase.WriteByte ( (byte)mProfileInfo.Region, data, ref offset );
		NetworkMessageBase.WriteInt ( mProfileInfo.Icon, data, ref offset );
		// Each channel is scaled to 0 to 255 and truncated, so 0.5 becomes 127, and 127 / 255
		// reads back as about 0.498.
		NetworkMessageBase.WriteByte ( (byte)(mProfileInfo.IconColor.r*255f), data, ref offset );
		NetworkMessageBase.WriteByte ( (byte)(mProfileInfo.IconColor.g*255f), data, ref offset );
		NetworkMessageBase.WriteByte ( (byte)(mProfileInfo.IconColor.b*255f), data, ref offset );
		NetworkMessageBase.WriteByte ( (byte)(mProfileInfo.IconColor.a*255f), data, ref offset );
	}

	/// <summary>
	/// Reads in exactly the WriteData order and replaces mProfileInfo with a new object rather than
	/// filling an existing one.
	/// </summary>
	public override void ReadData(byte[] data, ref int offset )
	{
		mBladeId = NetworkMessageBase.ReadByte ( data, ref offset );
		mTopLevel = NetworkMessageBase.ReadByte ( data, ref offset );
		mMiddleLevel = NetworkMessageBase.ReadByte ( data, ref offset );
		mBottomLevel = NetworkMessageBase.ReadByte ( data, ref offset );
		// C# evaluates arguments left to right, so each name string is read before its variant
		// byte. The part type is supplied locally, not read from the data.
		mTopId = new BladePartId ( NetworkMessageBase.ReadString ( data, ref offset ), NetworkMessageBase.ReadByte ( data, ref offset ), BladeManager.BladePartType.TOP );
		mMiddleId = new BladePartId ( NetworkMessageBase.ReadString ( data, ref offset ), NetworkMessageBase.ReadByte ( data, ref offset ), BladeManager.BladePartType.MIDDLE );
		mBottomId = new BladePartId ( NetworkMessageBase.ReadString ( data, ref offset ), NetworkMessageBase.ReadByte ( data, ref offset ), BladeManager.BladePartType.BOTTOM );

		mProfileInfo = new ProfileInfo ();
		mProfileInfo.Tumbler1 = NetworkMessageBase.ReadShort ( data, ref offset );
		mProfileInfo.Tumbler2 = NetworkMessageBase.ReadShort ( data, ref offset );
		mProfileInfo.Suffix = NetworkMessageBase.ReadInt ( data, ref offset );
		mProfileInfo.BeymasterPoints = NetworkMessageBase.ReadInt ( data, ref offset );
		mProfileInfo.Region = (ProfileRegion)NetworkMessageBase.ReadByte ( data, ref offset );
		mProfileInfo.Icon = NetworkMessageBase.ReadInt ( data, ref offset );
		// The channels are widened to int so the division below produces 0 to 1 floats for the
		// Color constructor.
		int r = (int)NetworkMessageBase.ReadByte ( data, ref offset );
		int g = (int)NetworkMessageBase.ReadByte ( data, ref offset );
		int b = (int)NetworkMessageBase.ReadByte ( data, ref offset );
		int a = (int)NetworkMessageBase.ReadByte ( data, ref offset );

		mProfileInfo.IconColor = new Color ( r / 255f, g / 255f, b / 255f, a / 255f );
	}
}

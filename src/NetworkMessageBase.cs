using System;
using System.Buffers.Binary;
using System.Text;
using UnityEngine;

/// <summary>
/// Base of every network message: a message writes its fields into a byte buffer and reads them back
/// in the same order. The static helpers write one value at an offset and move the offset past it;
/// each size helper gives the bytes the matching write uses. Numbers are little-endian and a string
/// is a 2-byte length followed by its UTF-8 bytes, so both peers read the same bytes the same way.
/// </summary>
public abstract class NetworkMessageBase
{
	public delegate void MessageHandlerDelegate ( NetworkMessageBase message );
	public delegate bool MessageValidationDelegate ( NetworkMessageBase message );

	public abstract NetworkMessageBase CreateMessageInstance ();

	public abstract int GetDataSize ();

	public abstract void WriteData ( byte[] data, ref int offset );

	public abstract void ReadData ( byte[] data, ref int offset );

	public static int IntSize ()
	{
		return 4;
	}

	public static int ByteSize ()
	{
		return 1;
	}

	public static int FloatSize ()
	{
		return 4;
	}

	public static int Vector3Size ()
	{
		return FloatSize () * 3;
	}

	public static int StringSize ( string value )
	{
		return 2 + ( value == null ? 0 : Encoding.UTF8.GetByteCount ( value ) );
	}

	public static void WriteInt ( int value, byte[] data, ref int offset )
	{
		BinaryPrimitives.WriteInt32LittleEndian ( new Span<byte> ( data, offset, 4 ), value );
		offset += 4;
	}

	public static int ReadInt ( byte[] data, ref int offset )
	{
		int value = BinaryPrimitives.ReadInt32LittleEndian ( new ReadOnlySpan<byte> ( data, offset, 4 ) );
		offset += 4;
		return value;
	}

	public static void WriteShort ( short value, byte[] data, ref int offset )
	{
		BinaryPrimitives.WriteInt16LittleEndian ( new Span<byte> ( data, offset, 2 ), value );
		offset += 2;
	}

	public static short ReadShort ( byte[] data, ref int offset )
	{
		short value = BinaryPrimitives.ReadInt16LittleEndian ( new ReadOnlySpan<byte> ( data, offset, 2 ) );
		offset += 2;
		return value;
	}

	public static void WriteByte ( byte value, byte[] data, ref int offset )
	{
		data[offset] = value;
		offset += 1;
	}

	public static byte ReadByte ( byte[] data, ref int offset )
	{
		byte value = data[offset];
		offset += 1;
		return value;
	}

	public static void WriteFloat ( float value, byte[] data, ref int offset )
	{
		BinaryPrimitives.WriteSingleLittleEndian ( new Span<byte> ( data, offset, 4 ), value );
		offset += 4;
	}

	public static float ReadFloat ( byte[] data, ref int offset )
	{
		float value = BinaryPrimitives.ReadSingleLittleEndian ( new ReadOnlySpan<byte> ( data, offset, 4 ) );
		offset += 4;
		return value;
	}

	public static void WriteVector3 ( Vector3 value, byte[] data, ref int offset )
	{
		WriteFloat ( value.x, data, ref offset );
		WriteFloat ( value.y, data, ref offset );
		WriteFloat ( value.z, data, ref offset );
	}

	public static Vector3 ReadVector3 ( byte[] data, ref int offset )
	{
		float x = ReadFloat ( data, ref offset );
		float y = ReadFloat ( data, ref offset );
		float z = ReadFloat ( data, ref offset );
		return new Vector3 ( x, y, z );
	}

	/// <summary>
	/// A null string is written as an empty one.
	/// </summary>
	public static void WriteString ( string value, byte[] data, ref int offset )
	{
		int length = value == null ? 0 : Encoding.UTF8.GetBytes ( value, 0, value.Length, data, offset + 2 );
		WriteShort ( (short)length, data, ref offset );
		offset += length;
	}

	public static string ReadString ( byte[] data, ref int offset )
	{
		int length = (ushort)ReadShort ( data, ref offset );
		string value = Encoding.UTF8.GetString ( data, offset, length );
		offset += length;
		return value;
	}
}

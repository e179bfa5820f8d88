using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class Utility
{
	public static void Initialize()
	{
		s_StringBuilder = new StringBuilder( 256 );
	}

	/// <summary>
	/// The length prefix is a single byte, matching ReadString. An empty string writes only a 0. A
	/// string of more than 255 bytes is cut to the last whole character within 255.
	/// </summary>
	public static void WriteString( BinaryWriter writer, string theString )
	{
		byte[] bytes = Encoding.UTF8.GetBytes( theString );
		int numBytes = Mathf.Min( bytes.Length, 255 );
		while( numBytes < bytes.Length && ( bytes[numBytes] & 0xC0 ) == 0x80 )
			numBytes--;
		writer.Write( ( byte )numBytes );
		if( numBytes > 0 )
			writer.Write( bytes, 0, numBytes );
	}

	public static string ReadString( BinaryReader reader )
	{
		int numBytes = reader.ReadByte();
		if( numBytes > 0 )
		{
			byte[] bytes = reader.ReadBytes( numBytes );
			return Encoding.UTF8.GetString( bytes );
		}
		else
		{
			return string.Empty;
		}
	}

	// Returns true if the given ray intersects the sphere.
	public static bool TestRayVsSphere( Ray ray, Vector3 spherePos, float sphereRadius )
	{
		Vector3 dif = ray.origin - spherePos;
		float a = Vector3.Dot( dif, ray.direction );
		float c = Vector3.Dot( dif, dif ) - ( sphereRadius * sphereRadius );

		if( ( c > 0.0f && a > 0.0f ) || ( ( ( a * a ) - c ) < 0.0f ) )
		{
			return false;
		}

		return true;
	}

	public static void SetLayer( Transform obj, int layer )
	{
		obj.gameObject.layer = layer;
		for( int index = 0; index < obj.transform.childCount; ++index )
			SetLayer( obj.GetChild(index), layer );
	}

	/// <summary>
	/// Fisher-Yates shuffle. Draws at or above n*(uint.MaxValue/n) are redrawn so that k stays
	/// uniform for any list length.
	/// </summary>
	public static void ShuffleList<T>( List<T> list )
	{
		RNGCryptoServiceProvider provider = new RNGCryptoServiceProvider();
		int n = list.Count;
		while( n > 1 )
		{
			byte[] box = new byte[4];
			uint draw;
			do
			{
				provider.GetBytes( box );
				draw = System.BitConverter.ToUInt32( box, 0 );
			}
			while( draw >= n * ( uint.MaxValue / n ) );
			int k = ( int )( draw % n );
			n--;
			T value = list[k];
			list[k] = list[n];
			list[n] = value;
		}
	}

	/// <summary>
	/// Null until Initialize runs.
	/// </summary>
	public static StringBuilder s_StringBuilder = null;
}

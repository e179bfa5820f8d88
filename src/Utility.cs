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
	/// The length prefix is a single byte, matching ReadString. An empty string writes only a 0.
	/// </summary>
	public static void WriteString( BinaryWriter writer, string theString )
	{
		byte[] bytes = Encoding.UTF8.GetBytes( theString );
		writer.Write( ( byte )bytes.Length );
		if( bytes.Length > 0 )
			writer.Write( bytes );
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
	/// Fisher-Yates shuffle. Bytes at or above n*(255/n) are redrawn so that k stays uniform: for n
	/// = 10 only 0..249 are kept.
	/// </summary>
	public static void ShuffleList<T>( List<T> list )
	{
		RNGCryptoServiceProvider provider = new RNGCryptoServiceProvider();
		int n = list.Count;
		while( n > 1 )
		{
			byte[] box = new byte[1];
			do provider.GetBytes( box );
			while( box[0] >= n * ( 255 / n ) );
			int k = ( box[0] % n );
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

/*
 * Carries a blade id, an ability type and a driver type as three ints. WriteData and ReadData use
 * the same field order, so a fresh instance from CreateMessageInstance gets back exactly what the
 * sender wrote.
 */
using UnityEngine;

public class ActivateAbilityMessage : NetworkMessageBase 
{
	public enum ABILITYTYPE
	{
		SPIRIT,
		DRIVERABILITY,
		SSTLAYERABILITY,
		SSTDRIVERABILITY,

		INVALID
	}

	public int mBladeId;
	public int mAbilityType;
	public int mDriverType;

	public ActivateAbilityMessage()
	{
		
	}

	public ActivateAbilityMessage( int bladeId, int abilityType, int driverType )
	{
		mBladeId = bladeId;
		mAbilityType = abilityType;
		mDriverType = driverType;
	}

	public override NetworkMessageBase CreateMessageInstance ()
	{
		return new ActivateAbilityMessage ();
	}
	
	public override int GetDataSize ()
	{
		return NetworkMessageBase.IntSize () * 3;
	}
	
	/// <summary>
	/// The field order here must match ReadData. Each WriteInt moves offset forward by one int, so
	/// the three fields sit back to back.
	/// </summary>
	public override void WriteData(byte[] data, ref int offset )
	{
		NetworkMessageBase.WriteInt ( mBladeId, data, ref offset );
		NetworkMessageBase.WriteInt ( mAbilityType, data, ref offset );
		NetworkMessageBase.WriteInt ( mDriverType, data, ref offset );
	}
	
	public override void ReadData(byte[] data, ref int offset )
	{
		mBladeId = NetworkMessageBase.ReadInt ( data, ref offset );
		mAbilityType = NetworkMessageBase.ReadInt ( data, ref offset );
		mDriverType = NetworkMessageBase.ReadInt ( data, ref offset );
	}
}

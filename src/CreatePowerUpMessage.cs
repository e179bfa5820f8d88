/*
 * Announces a spawned power-up with its position, velocity, type and id. The two vectors come
 * first, then the type and the id as ints, and both serializers follow this order.
 */
using UnityEngine;

public class CreatePowerUpMessage : NetworkMessageBase
{
	public Vector3 mPos;
	public Vector3 mVel;
	public PowerUpManager.PowerUpType mType;
	public int mId;

	public CreatePowerUpMessage()
	{

	}

	public CreatePowerUpMessage( Vector3 pos, Vector3 vel, PowerUpManager.PowerUpType type, int id )
	{
		mPos = pos;
		mVel = vel;
		mType = type;
		mId = id;
	}
	public override NetworkMessageBase CreateMessageInstance ()
	{
		return new CreatePowerUpMessage ();
	}
	
	public override int GetDataSize ()
	{
		// Two Vector3 values plus two ints: the type enum and the id.
		return NetworkMessageBase.IntSize() * 2 + NetworkMessageBase.Vector3Size() * 2;
	}
	
	public override void WriteData(byte[] data, ref int offset )
	{
		NetworkMessageBase.WriteVector3 ( mPos, data, ref offset );
		NetworkMessageBase.WriteVector3 ( mVel, data, ref offset );
		// The enum goes over the wire as its int value and is cast back on read, so both ends must
		// share the same PowerUpType numbering.
		NetworkMessageBase.WriteInt ( (int)mType, data, ref offset );
		NetworkMessageBase.WriteInt ( mId, data, ref offset );
	}
	
	public override void ReadData(byte[] data, ref int offset )
	{
		mPos = NetworkMessageBase.ReadVector3 ( data, ref offset );
		mVel = NetworkMessageBase.ReadVector3 ( data, ref offset );
		mType = (PowerUpManager.PowerUpType)NetworkMessageBase.ReadInt ( data, ref offset );
		mId = NetworkMessageBase.ReadInt ( data, ref offset );
	}
}

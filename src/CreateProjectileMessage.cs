/*
 * Describes a projectile to spawn: target, launch and hit effects, position, velocity, hit offset,
 * and homing, gravity and radius factors. The effect ids are narrowed to one byte each. The other
 * fields use full int, Vector3 and float widths, in a fixed order shared by both serializers.
 */
using UnityEngine;

public class CreateProjectileMessage : NetworkMessageBase 
{
	public int mTarget;
	public ProjectileManager.EffectId mEffect;
	public ProjectileManager.EffectId mHitEffect;

	public Vector3 mPos;
	public Vector3 mVel;
	public Vector3 mHitOffst;

	public float mHoming;
	public float mGravity;
	public float mRadius;

	public CreateProjectileMessage ()
	{
		
	}

	public CreateProjectileMessage ( Vector3 pos, Vector3 vel, float homing, float gravity, float radius, int target, ProjectileManager.EffectId effect, ProjectileManager.EffectId hitEffect, Vector3 hitOffset )
	{
		mEffect = effect;
		mHitEffect = hitEffect;
		mPos = pos;
		mVel = vel;
		mHitOffst = hitOffset;
		mHoming = homing;
		mGravity = gravity;
		mRadius = radius;
		mTarget = target;
	}

	public override NetworkMessageBase CreateMessageInstance ()
	{
		return new CreateProjectileMessage ();
	}
	
	public override int GetDataSize ()
	{
		// The 2 counts the two effect bytes. IntSize covers the target. The rest is three vectors
		// (position, velocity, hit offset) and three floats (homing, gravity, radius).
		return 2 + NetworkMessageBase.IntSize () + NetworkMessageBase.Vector3Size () * 3 + NetworkMessageBase.FloatSize () * 3;
	}
	
	public override void WriteData(byte[] data, ref int offset )
	{
		NetworkMessageBase.WriteInt ( mTarget, data, ref offset );
		// Effect ids are cast to byte, so only enum values from 0 to 255 survive the round trip
		// unchanged.
		NetworkMessageBase.WriteByte ( (byte)mEffect, data, ref offset );
		NetworkMessageBase.WriteByte ( (byte)mHitEffect, data, ref offset );
		NetworkMessageBase.WriteVector3 ( mPos, data, ref offset );
		NetworkMessageBase.WriteVector3 ( mVel, data, ref offset );
		NetworkMessageBase.WriteVector3 ( mHitOffst, data, ref offset );
		NetworkMessageBase.WriteFloat ( mHoming, data, ref offset );
		NetworkMessageBase.WriteFloat ( mGravity, data, ref offset );
		NetworkMessageBase.WriteFloat ( mRadius, data, ref offset );
	}
	
	/// <summary>
	/// The read order must mirror WriteData: target, the two effect bytes, three vectors, then
	/// three floats.
	/// </summary>
	public override void ReadData(byte[] data, ref int offset )
	{
		mTarget = NetworkMessageBase.ReadInt ( data, ref offset );
		mEffect = (ProjectileManager.EffectId)NetworkMessageBase.ReadByte ( data, ref offset );
		mHitEffect = (ProjectileManager.EffectId)NetworkMessageBase.ReadByte ( data, ref offset );
		mPos = NetworkMessageBase.ReadVector3 ( data, ref offset );
		mVel = NetworkMessageBase.ReadVector3 ( data, ref offset );
		mHitOffst = NetworkMessageBase.ReadVector3 ( data, ref offset );
		mHoming = NetworkMessageBase.ReadFloat ( data, ref offset );
		mGravity = NetworkMessageBase.ReadFloat ( data, ref offset );
		mRadius = NetworkMessageBase.ReadFloat ( data, ref offset );
	}

}

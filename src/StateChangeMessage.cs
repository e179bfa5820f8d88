/*
 * Carries a state number and one accompanying parameter, both as full ints.
 */
using UnityEngine;

public class StateChangeMessage : NetworkMessageBase 
{
	public int mState;
	public int mParameter;

	public StateChangeMessage()
	{

	}

	public StateChangeMessage( int state, int parameter )
	{
		mState = state;
		mParameter = parameter;
	}

	public override NetworkMessageBase CreateMessageInstance ()
	{
		return new StateChangeMessage ();
	}
	
	public override int GetDataSize ()
	{
		return NetworkMessageBase.IntSize () * 2;
	}
	
	/// <summary>
	/// State first, then parameter. ReadData relies on the same order.
	/// </summary>
	public override void WriteData(byte[] data, ref int offset )
	{
		NetworkMessageBase.WriteInt ( mState, data, ref offset );
		NetworkMessageBase.WriteInt ( mParameter, data, ref offset );
	}
	
	public override void ReadData(byte[] data, ref int offset )
	{
		mState = NetworkMessageBase.ReadInt ( data, ref offset );
		mParameter = NetworkMessageBase.ReadInt ( data, ref offset );
	}
}

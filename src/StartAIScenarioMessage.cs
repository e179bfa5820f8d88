/*
 * Carries two blade ids and a scenario number as three ints. Both serializers use the same blade0,
 * blade1, scenario order.
 */
using UnityEngine;

public class StartAIScenarioMessage : NetworkMessageBase 
{
	public int mBlade0;
	public int mBlade1;
	public int mScenario;

	public StartAIScenarioMessage()
	{

	}

	public StartAIScenarioMessage ( int blade0, int blade1, int scenario )
	{
		mBlade0 = blade0;
		mBlade1 = blade1;
		mScenario = scenario;
	}

	public override NetworkMessageBase CreateMessageInstance ()
	{
		return new StartAIScenarioMessage ();
	}
	
	public override int GetDataSize ()
	{
		return NetworkMessageBase.IntSize () * 3;
	}
	
	/// <summary>
	/// Each WriteInt advances offset, so reordering these lines without changing ReadData would
	/// swap the fields on the receiving side.
	/// </summary>
	public override void WriteData(byte[] data, ref int offset )
	{
		NetworkMessageBase.WriteInt ( mBlade0, data, ref offset );
		NetworkMessageBase.WriteInt ( mBlade1, data, ref offset );
		NetworkMessageBase.WriteInt ( mScenario, data, ref offset );
	}
	
	public override void ReadData(byte[] data, ref int offset )
	{
		mBlade0 = NetworkMessageBase.ReadInt ( data, ref offset );
		mBlade1 = NetworkMessageBase.ReadInt ( data, ref offset );
		mScenario = NetworkMessageBase.ReadInt ( data, ref offset );
	}
}

/*
 * A waiting screen for a head-to-head match. StartState shows its dialog and listens for
 * STARTMULTIPLAYERGAME, and EndState hides the dialog and stops listening. When the start message
 * arrives, a multiplayer client takes the arena from the message parameter. After an instant
 * fade-out, this peer switches to BATTLEINTRO in multiplayer mode.
 */
using UnityEngine;

public class HeadToHeadState : BaseState
{
	public override void StartState( int parameter )
	{
		UIManager.Instance.FadeIn( true, true, 0.25f, null );
		
		DialogManager.Instance.Show("HeadToHeadDialog", null);
		AmbientAudioManager.Instance.Play("BladeRoom_Ambience", true);

		// The message is decoded through a StateChangeMessage, whose mParameter carries the arena
		// index read by clients.
		NetworkMessageManager.Instance.RegisterMessageHandler( (int)NetworkMessageType.STARTMULTIPLAYERGAME, new StateChangeMessage(), HandleStartMultiplayerGameMessage );
	}

	public override void EndState()
	{
		DialogManager.Instance.Hide("HeadToHeadDialog");
		AmbientAudioManager.Instance.Stop(true);

		NetworkMessageManager.Instance.UnregisterMessageHandler( (int)NetworkMessageType.STARTMULTIPLAYERGAME );
	}

	public void HandleStartMultiplayerGameMessage( NetworkMessageBase msg )
	{
		Debug.Log( "STARTMULTIPLAYERGAME Recieved" );
		DialogManager.Instance.Hide("HeadToHeadDialog");

		if( NetworkConnectionManager.Instance.IsMultiplayer() &&
		    NetworkConnectionManager.Instance.IsClient() ) {
			var stateMessage = (StateChangeMessage)msg;
			ArenaManager.Instance.SetCurrentArena( stateMessage.mParameter );
			
		}

		// A zero-length fade, so FadeOutForMultiplayerFinished follows without delay.
		UIManager.Instance.FadeOut( true, true, 0f, FadeOutForMultiplayerFinished );
	}
	
	
	public void FadeOutForMultiplayerFinished()
	{
		Debug.Log( "Multiplayer match starting!" );
		MatchManager.Instance.SetIsMultiplayer( true );
                // Non-networked, so only this peer's state changes.
                GameStateManager.Instance.SwitchToStateNonNetworked( BaseState.StateType.BATTLEINTRO, 0 );
	}

	public override void NextState (BaseState.StateType nextState, int nextStateParameter)
	{
		// The networked switch and the fade-in both wait until the fade-out completes.
		UIManager.Instance.FadeOut( true, true, 0.25f, 
		                           ()=> { 
			GameStateManager.Instance.SwitchToState( nextState, nextStateParameter );
			UIManager.Instance.FadeIn( true, true, 0.25f, null );
		} );
	}
}

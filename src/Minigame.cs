/*
 * Base for minigames: subclasses supply a score and call FireDone to raise Done, which is skipped
 * when nobody has subscribed.
 */
using UnityEngine;

public abstract class Minigame : MonoBehaviour
{
	public abstract float GetScore();

	public event System.EventHandler Done;

	protected void FireDone()
	{
		if (Done != null){
            Done(this, System.EventArgs.Empty);
		}
	}

	protected virtual bool IsInTutorial(){
		BattleState battleState = GameStateManager.Instance.GetCurrentState () as BattleState;
		return battleState != null && battleState.IsInTutorial ();
	}
}

/*
 * Shows the videos dialog, passing the state parameter on to it, and saves player data when the
 * state ends. NextState and GoBack both hide the dialog behind a fade-out before leaving.
 */
using UnityEngine;

public class VideosState : BaseState {
	public VideosState() { }

	public override void StartState(int parameter) {
		UIManager.Instance.FadeIn(true, true, 0.25f);
		DialogManager.Instance.Show("VideosDialog", null, parameter);
	}

  public override void EndState() {
    //save the videos flags of the current player
    PlayerSaveDataManager.Instance.SavePlayerData(true);
    base.EndState();
  }

	public override void NextState(StateType nextState, int nextStateParameter) {
		UIManager.Instance.FadeOut(true, true, 0.25f, delegate {
			DialogManager.Instance.Hide("VideosDialog");
			GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
			UIManager.Instance.FadeIn(true, true, 0.25f);
		});
	}

	public void GoBack() {
		// Returns to the previous state through GameStateManager.GoBack rather than switching to a
		// named state.
		UIManager.Instance.FadeOut(true, true, 0.25f, FadeOutForGoBackFinished);
	}

	private void FadeOutForGoBackFinished() {
		DialogManager.Instance.Hide("VideosDialog");
		GameStateManager.Instance.GoBack();
	}
}

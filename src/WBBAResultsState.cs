/*
 * Shows tournament results in front of a background scene that StartState loads from Resources and
 * instantiates. EndState closes that scene and hides the dialog. NextState fades out, switches
 * state and fades back in.
 */
using UnityEngine;

public class WBBAResultsState : BaseState {
  /// <summary>
  /// Assigned only in StartState, so EndState depends on StartState having run first.
  /// </summary>
  private TournamentResultsScene backgroundScene;
	public WBBAResultsState() { }

	public override void StartState(int parameter) {
    CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, null, null, 0f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));

    DialogManager.Instance.Show("WBBAResultsDialog");
    GameObject ResultsScenePrefab = Resources.Load("Scenes/TournamentResultsScene") as GameObject;

    MusicManager.Instance.Play("Theme_General", true);

    // A new instance is created on each StartState.
    GameObject backgroundSceneAsset = GameObject.Instantiate(ResultsScenePrefab);
    backgroundScene = backgroundSceneAsset.GetComponent<TournamentResultsScene>();
    backgroundScene.Init();
    backgroundScene.Open();
	}

  public override void EndState() {
    backgroundScene.Close();
    DialogManager.Instance.Hide("WBBAResultsDialog");
  }

  public override void NextState(StateType nextState, int nextStateParameter) {
    UIManager.Instance.FadeOut(true, true, 0.25f, delegate {
        // The dialog is hidden by EndState, during the switch.
        GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
        UIManager.Instance.FadeIn(true, true, 0.25f);
    });
  }

}

/*
 * Blade selector screen, which is also where the simulator returns after a batch. On start it
 * resets the match, stops the AI, clears blades, hides the arena, resets the camera to a fixed
 * look-at default, shows BladeSelectorDialog and fades in over 1 s.
 */
using UnityEngine;

public class BladeSelectorState : BaseState
{
    public BladeSelectorState()
    { }

    public override void StartState(int parameter)
    {
        MatchManager.Instance.NewMatch();
        AIBrain.Instance.StopMatch();

        BladeManager.Instance.ClearBlades();

        ArenaManager.Instance.ShowArena(false);

        //set to default position
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, null, null, 0, new Vector3(0.0f, -50.0f, -1.25f), Vector3.zero);

        DialogManager.Instance.Show("BladeSelectorDialog", null, -1);

        //start us fading
        UIManager.Instance.FadeIn(true, true, 1.0f, null);
    }

    public override void EndState()
    {
        DialogManager.Instance.Hide("BladeSelectorDialog", null);
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        // Leaving fades out over 0.25 s, switches state inside the callback, then fades back in
        // over 0.25 s.
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate()
            {
                DialogManager.Instance.Hide("BladeSelectorDialog", null);
                GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
                UIManager.Instance.FadeIn(true, true, 0.25f, null);
            }
        );
    }
}

using UnityEngine;

/// <summary>
/// The lead-in to a match once both blades exist: the arena is shown with its intro, the camera
/// sweeps in, and after a short wait the first round is launched (by the host in multiplayer).
/// In multiplayer the parameter is the arena to fight in.
/// </summary>
public class BattleIntro : BaseState
{
    private const float k_IntroTime = 2.5f;

    private float mTime;
    private bool mDone;

    public BattleIntro()
    { }

    public override void StartState(int parameter)
    {
        if (NetworkConnectionManager.Instance.IsMultiplayer() && parameter >= 0)
        {
            ArenaManager.Instance.SetCurrentArena(parameter);
        }

        mTime = 0;
        mDone = false;
        BattleMenuState.LastBattleArena = ArenaManager.Instance.GetCurrentArenaId();

        UIManager.Instance.FadeIn(true, true, 0.25f, null);
        MusicManager.Instance.Play("Theme_BattleIntro", false);
        ArenaManager.Instance.ShowArena(true);
        ArenaManager.Instance.ShowWBBALogo(MatchManager.Instance.IsWBBA);
        ArenaManager.Instance.PlayIntroAnim(1.0f);

        // The blades stay hidden until they are launched.
        BladeManager.Instance.GetLocalBlade().gameObject.SetActive(false);
        BladeManager.Instance.GetRemoteBlade().gameObject.SetActive(false);

        CameraManager.Instance.SetCamera(BaseCamera.CameraType.FLYBY, ArenaManager.Instance.ArenaRoot.transform, null, 0, new Vector3(-0.02f, 30, 20), new Vector3(-0.02f, 30, 20));
        var camera = CameraManager.Instance.GetActiveCamera() as FlyByCamera;
        camera.ModifyParams(camera.GetCurrentParams(), new Vector3(0.01f, 22, 12), k_IntroTime);
    }

    public override void Update(float dTime)
    {
        mTime += dTime;
        if (!mDone && mTime >= k_IntroTime)
        {
            mDone = true;
            if (!NetworkConnectionManager.Instance.IsMultiplayer() || NetworkConnectionManager.Instance.IsServer())
            {
                GameStateManager.Instance.SwitchToState(BaseState.StateType.LAUNCH, -1);
            }
        }
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate()
        {
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25f, null);
        });
    }
}

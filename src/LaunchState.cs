using UnityEngine;

/// <summary>
/// Starts a round: both blades are reset, the round is counted, and the blades are launched from
/// in front of the camera, then the battle begins. In a live battle the player first plays the
/// launch minigame of the current launcher; its score (0.25 to 1) sets the player's launch power.
/// Parameter: -99 starts a new match (the title screen's instant battle), 0 is the next round of
/// the match, 1 to 4 are passed on to the battle (scan unlock, tutorial, training, RC scan unlock);
/// anything else (-1) is the first round of a normal battle.
/// </summary>
public class LaunchState : BaseState
{
    private const float k_LaunchSpeed = 50.0f;
    private const float k_MinLaunchShare = 0.8f;
    /// <summary>
    /// Degrees of yaw each blade is turned from the camera direction, one each way.
    /// </summary>
    private const float k_LaunchYaw = 4.0f * Mathf.Rad2Deg;
    private const float k_SimulatedLaunchDistance = 5.0f;

    private int mBattleParameter;
    private GameObject mLauncher;
    private Minigame mMinigame;

    public LaunchState()
    { }

    public override void StartState(int parameter)
    {
        StartRound(parameter);

        UIManager.Instance.FadeIn(true, true, 0.25f, null);
        BattleMenuState.LastBattleArena = ArenaManager.Instance.GetCurrentArenaId();
        ArenaManager.Instance.ShowArena(true);
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.FLYBY, ArenaManager.Instance.ArenaRoot.transform, null, 0, new Vector3(0.01f, 22, 12), new Vector3(0.01f, 22, 12));
        DialogManager.Instance.Show("BattleDialog", null, -1);

        // The player launches through the current launcher's minigame; without one, at full power.
        mLauncher = LauncherManager.Instance.GetLauncher(PlayerSaveDataManager.Instance.GetCurrentLauncher());
        mMinigame = mLauncher != null ? mLauncher.GetComponentInChildren<Minigame>() : null;
        if (mMinigame != null)
        {
            mLauncher.SetActive(true);
            mMinigame.Done += OnMinigameDone;
        }
        else
        {
            LaunchFromCamera(1.0f);
        }
    }

    public override void EndState()
    {
        RemoveLauncher();
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate()
        {
            DialogManager.Instance.Hide("BattleDialog", null);
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25f, null);
        });
    }

    /// <summary>
    /// The simulator's launch: no camera, dialog or minigame; both blades go at full power from
    /// opposite sides of the arena.
    /// </summary>
    public override void SimulateStartState(int parameter)
    {
        StartRound(parameter);
        LaunchBlades(new Vector3(0, 0, -k_SimulatedLaunchDistance), Vector3.forward, 1.0f, 1.0f);
    }

    private void StartRound(int parameter)
    {
        if (parameter == -99)
        {
            MatchManager.Instance.NewMatch();
            MatchManager.Instance.SetLocalPlayerBladeSlot(PlayerSaveDataManager.Instance.CurrentBlade);
        }
        else if (parameter != 0 && MatchManager.Instance.MatchIsOver())
        {
            // A first launch after a finished match (the debug selector after a simulation)
            // begins a new one.
            MatchManager.Instance.NewMatch();
        }

        // A training match's first round starts in TrainingState, so its later rounds are known
        // from the results.
        if (parameter == 0)
        {
            if (BattleResultsState.IsTrainingMatch)
            {
                mBattleParameter = 3;
            }
        }
        else
        {
            mBattleParameter = (parameter >= 1 && parameter <= 4) ? parameter : 0;
        }

        AIBrain.Instance.StopMatch();
        BeyBlade localBlade = BladeManager.Instance.GetLocalBlade();
        BeyBlade remoteBlade = BladeManager.Instance.GetRemoteBlade();
        localBlade.Reset();
        remoteBlade.Reset();
        NetworkVariableManager.Instance.ResetAndSync();
        MatchManager.Instance.NewRound();
    }

    private void OnMinigameDone(object sender, System.EventArgs args)
    {
        LaunchFromCamera(mMinigame.GetScore());
        RemoveLauncher();
    }

    /// <summary>
    /// As in training: from two units in front of the camera and half a unit below it, the
    /// player's blade one side and the opponent's mirrored on the other. The opponent's power is
    /// drawn at random in the same range. Online, where each device's camera moves in its own time,
    /// both devices launch as the simulator does, the host's blade (0) first, and draw both powers,
    /// blade 0's first, from the random they share, so each round starts alike on both.
    /// </summary>
    private void LaunchFromCamera(float score)
    {
        Vector3 at = Vector3.zero;
        Vector3 dir = Vector3.forward;
        CameraManager.Instance.GetCameraPosAndAtDir(ref at, ref dir);
        at += dir * 2.0f;
        at.y -= 0.5f;

        if (NetworkConnectionManager.Instance.IsMultiplayer())
        {
            score = NetworkedRandom.Instance.Range(0.25f, 1.0f);
            LaunchBlades(new Vector3(0, 0, -k_SimulatedLaunchDistance), Vector3.forward, score, NetworkedRandom.Instance.Range(0.25f, 1.0f));
        }
        else
        {
            LaunchBlades(at, dir, score, Random.Range(0.25f, 1.0f));
        }
        CameraManager.Instance.SetToBattleDefault();
    }

    /// <summary>
    /// The first blade (the local one; on a client the host's, which is its remote one) goes from
    /// `at`, the other mirrored.
    /// </summary>
    private void LaunchBlades(Vector3 at, Vector3 dir, float localScore, float remoteScore)
    {
        bool client = NetworkConnectionManager.Instance.IsClient();
        Quaternion q = new Quaternion();
        q.eulerAngles = new Vector3(0, k_LaunchYaw, 0);
        BeyBlade blade = client ? BladeManager.Instance.GetRemoteBlade() : BladeManager.Instance.GetLocalBlade();
        blade.gameObject.SetActive(true);
        blade.SetState(BeyBlade.BeyBladeState.ACTIVE);
        blade.MoveComponent.Launch(at, q * dir, GetLaunchSpeed(localScore));

        at.x *= -1.0f;
        at.z *= -1.0f;
        dir.x *= -1.0f;
        dir.z *= -1.0f;

        q.eulerAngles = new Vector3(0, -k_LaunchYaw, 0);
        BeyBlade blade2 = client ? BladeManager.Instance.GetLocalBlade() : BladeManager.Instance.GetRemoteBlade();
        blade2.gameObject.SetActive(true);
        blade2.SetState(BeyBlade.BeyBladeState.ACTIVE);
        blade2.MoveComponent.Launch(at, q * dir, GetLaunchSpeed(remoteScore));

        AIBrain.Instance.StartMatch();
        GameStateManager.Instance.SwitchToState(BaseState.StateType.BATTLE, mBattleParameter);
    }

    /// <summary>
    /// A score of 1 launches at full speed, the lowest score at 80 % of it.
    /// </summary>
    private static float GetLaunchSpeed(float score)
    {
        return k_LaunchSpeed * Mathf.Lerp(k_MinLaunchShare, 1.0f, score);
    }

    private void RemoveLauncher()
    {
        if (mMinigame != null)
        {
            mMinigame.Done -= OnMinigameDone;
            mMinigame = null;
        }

        if (mLauncher != null)
        {
            Object.Destroy(mLauncher);
            mLauncher = null;
        }
    }
}

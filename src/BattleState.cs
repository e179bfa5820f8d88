/*
 * Runs a live battle as a game state. Update steps an internal phase counter, mState: phase 0
 * waits 0.3 s before putting the camera on its battle view, phases 0 and 1 check both blades each
 * frame, phase 2 holds for 3.5 s after a knockout, and phase 3 idles while the switch to the next
 * state happens. StartState decodes its parameter into scan unlock, rc unlock, tutorial and
 * training flags, which decide whether results are recorded and which state follows.
 * SimulateStartState and SimulateUpdate are a bare path that records the winner and goes straight
 * to RESULTS with parameter 0, with no dialogs, camera change or delay.
 */
using System;
using UnityEngine;

public class BattleState : BaseState
{
    private const float k_TimeUntilFollow = 0.3f;
    private const float k_ExplodeTime = 3.5f;

    private float mTime;
    /// <summary>
    /// Phase counter from 0 to 3, read only by Update and kept apart from the game state machine's
    /// own state.
    /// </summary>
    private int mState;
    private TimingManager.Token mSlowMotionToken;
    private bool scanUnlock;
    private bool rcUnlock;
    private bool tutorial;
    private bool training;

    //---------------------------------------------------------------------------

    public BattleState()
    { }

    public override void Update(float dTime)
    {
        mTime += dTime;
        switch (mState)
        {
            // Phases 0 and 1 both call UpdateBlades; phase 0 only adds the one-time camera switch
            // once mTime passes 0.3 s.
            case 0:
                if (mTime > k_TimeUntilFollow)
                {
                    mState = 1;

                    CameraManager.Instance.SetToBattleDefault();
                }
                UpdateBlades(dTime);
                break;
            case 1:
                UpdateBlades(dTime);
                break;
            case 2:
                // mTime was reset on entering phase 2, so this fires 3.5 s after the knockout. The
                // branches mirror the immediate exit in UpdateBlades, with a tutorial branch
                // added.
                if (mTime > k_ExplodeTime)
                {
                    mState = 3;
                    if (this.tutorial)
                    {
                        PlayerSaveDataManager.Instance.CompletedTutorialPart(TutorialFlags.FirstBattle);
                        PlayerSaveDataManager.Instance.SavePlayerData(false);
                        DialogManager.Instance.Hide("BattleDialog", null);
                        DialogManager.Instance.Hide("TutorialDialog", null);
                        // The tutorial leads to CHOOSEBLADE with parameter 2 instead of the
                        // results screen.
                        GameStateManager.Instance.SwitchToState(BaseState.StateType.CHOOSEBLADE, 2);
                    }
                    else if(this.scanUnlock)
                    {
                        DialogManager.Instance.Hide("ScanTutorialDialog", null);
                        GameStateManager.Instance.SwitchToState(BaseState.StateType.SCAN_UNLOCK, rcUnlock? 1: 0);
                    }
                    else
                    {
                        GameStateManager.Instance.SwitchToState(BaseState.StateType.RESULTS, this.training? 1: 0);
                    }
                }
                break;
            case 3:
                break;
        }
    }

    public bool IsInTutorial()
    {
        return this.tutorial;
    }

    /// <summary>
    /// Whether the match's results are recorded: not for scan unlock, tutorial or training battles.
    /// </summary>
    public bool RecordsResults()
    {
        return !scanUnlock && !tutorial && !training;
    }

    public override void StartState(int parameter)
    {
        MusicManager.Instance.Play("Theme_Battle", false);
        AmbientAudioManager.Instance.Play("Battle_Ambience", true);

        // Parameter 1 means scan unlock, 4 means scan unlock with rc unlock, 2 means tutorial and
        // 3 means training. Any other value leaves all flags false, which gives a normal battle
        // whose results are recorded.
        scanUnlock = (parameter == 1 || parameter == 4);
        rcUnlock = (parameter == 4);
        tutorial = (parameter == 2);
        training = (parameter == 3);

        if (this.scanUnlock)
        {
            DialogManager.Instance.Show("ScanTutorialDialog", null, -1);
        }

        mTime = 0;

        mState = 0;
    }

    public override void EndState()
    {
        BattleActionManager.Instance.Clear();
    }

    private Vector3 GetLaunchVector(Vector3 camPos, Vector3 camAt)
    {
        // Drops the vertical part and normalizes; for example, camAt (3, 5, 4) becomes (0.6, 0,
        // 0.8).
        camAt.y = 0.0f;
        camAt.Normalize();

        return camAt;
    }

    public override void SimulateStartState(int parameter)
    {
        mTime = 0;
    }

    public override void SimulateUpdate(float dTime)
    {
        BeyBlade localBlade = BladeManager.Instance.GetLocalBlade();
        BeyBlade remoteBlade = BladeManager.Instance.GetRemoteBlade();

        // If both blades are dying in the same step, a win is recorded for each side before the
        // switch.
        if (localBlade.IsDying || remoteBlade.IsDying)
        {
            if (localBlade.IsDying)
            {
                MatchManager.Instance.RecordPlayer2Win(localBlade.IsExploding);
            }

            if (remoteBlade.IsDying)
            {
                MatchManager.Instance.RecordPlayer1Win(remoteBlade.IsExploding);
            }

            GameStateManager.Instance.SwitchToState(BaseState.StateType.RESULTS, 0);
        }
        else
        {
            MatchManager.Instance.Update(dTime);
        }
    }

    private void UpdateBlades(float dTime)
    {
        bool isDieing = false;

        BeyBlade localBlade = BladeManager.Instance.GetLocalBlade();
        BeyBlade remoteBlade = BladeManager.Instance.GetRemoteBlade();

        if (localBlade.IsDying)
        {
            MatchManager.Instance.RecordPlayer2Win(localBlade.IsExploding);
            isDieing = true;
        }

        if (remoteBlade.IsDying)
        {
            MatchManager.Instance.RecordPlayer1Win(remoteBlade.IsExploding);

            // In the tutorial the remote blade's loss is recorded a second time, so one knockout
            // counts twice for player 1.
            if (this.tutorial)
            {
                MatchManager.Instance.RecordPlayer1Win(remoteBlade.IsExploding);
            }

            isDieing = true;
        }

        if (isDieing)
        {
            PowerUpManager.Instance.Clear();
            BattleActionManager.Instance.Clear();

            // Results are saved only once the whole match is over and the battle is not a scan
            // unlock, tutorial or training battle, which is the same test as RecordsResults.
            if(MatchManager.Instance.MatchIsOver())
            {
                if (!scanUnlock && !tutorial && !training)
                {
                    MatchManager.Instance.RecordMatchResults();
                }
            }

            // A burst, or any end of the tutorial's battle, waits in state 2, with the timer
            // restarted, for k_ExplodeTime (3.5 s) before leaving. Otherwise it leaves now.
            if (localBlade.IsExploding || remoteBlade.IsExploding || tutorial)
            {
                mState = 2;

                mTime = 0;
            }
            else
            {
                if (scanUnlock)
                {
                    DialogManager.Instance.Hide("ScanTutorialDialog", null);
                    GameStateManager.Instance.SwitchToState(BaseState.StateType.SCAN_UNLOCK, rcUnlock ? 1 : 0);
                }
                else
                {
                    GameStateManager.Instance.SwitchToState(BaseState.StateType.RESULTS, training? 1: 0);
                }
                // Phase 3 stops further blade checks once the switch has been requested.
                mState = 3;
            }

            AIBrain.Instance.PlayEndRoundScenario();
        }
        else 
        {
            MatchManager.Instance.Update(dTime);
        }
    }
    public override void NextState(StateType nextState, int nextStateParameter)
    {
        // Everything after the 0.25 s fade-out runs in the callback: it quits an open
        // BattleDialog, hides all three battle dialogs, switches state and fades back in.
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate()
        {
            DialogController activeDialog;
            if (DialogManager.Instance.mActiveDialogs.TryGetValue("BattleDialog", out activeDialog))
            {
                (activeDialog as BattleDialog).Quit();
            }

            DialogManager.Instance.Hide("BattleDialog", null);
            DialogManager.Instance.Hide("TutorialDialog", null);
            DialogManager.Instance.Hide("ScanTutorialDialog", null);

            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25f, null);
        }
        );
    }
}

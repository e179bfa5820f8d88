/*
 * Runs whole matches without a player by stepping the game's managers with a fixed 0.02 s tick,
 * and tallies wins, bursts and match lengths for two blades. Simulate stores the blades, the match
 * count and the done callback. Update then drives RunSimulation, which alternates between
 * launching a round and stepping that round until the game state reaches RESULTS. After the last
 * match it clears blades and camera, computes the average, returns to the blade selector state and
 * hands the results to the callback. One lazily created instance holds all this state, so only one
 * batch runs at a time.
 */
using System;
using UnityEngine;

public class BattleSimulator
{
    public class SimulationResults
    {
        /// <summary>
        /// Counts every finished match, including one with no winner, since it is incremented after
        /// the winner check.
        /// </summary>
        public int mNumSimulations;
        public int mBlade0NumWins;
        public int mBlade0NumBursts;
        public int mBlade1NumWins;
        public int mBlade1NumBursts;
        public float mTotalTime;
        /// <summary>
        /// Starts high so that the first finished match shorter than 10000 s replaces it.
        /// </summary>
        public float mShortestMatch = 10000.0f;
        public float mLongestMatch;
        public float mAveTime;
    }

    public enum SimulationState
    {
        INACTIVE,
        SIMULATING,
        SIMULATINGROUND
    }

    public delegate void SimulationDoneDelegate(SimulationResults results);

    //--------------------------------------------------------------------------

    private static BattleSimulator s_Instance;

    private int mSimulationCount;
    private int mNumSimulationsToRun;
    private SimulationState mState;
    private SimulationDoneDelegate mDoneDelegate;
    private SimulationResults mResults;
    /// <summary>
    /// Sum of round times for the match in progress; for example, rounds of 12.0 s and 8.5 s give
    /// 20.5 s. It is cleared when the match ends.
    /// </summary>
    private float mMatchTime;
    private int mUpdatesPerFrame = -1;      //if not -1, only do this many updates per frame

    //---------------------------------------------------------------

    public BattleSimulator()
    { }

    public static BattleSimulator Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new BattleSimulator();
            }

            return s_Instance;
        }
    }

    public void Initialize()
    { }

    public void Update()
    {
        if (mState != SimulationState.INACTIVE)
        {
            // With -1, every remaining match runs inside this one call, so the frame waits until
            // the batch is done.
            if (mUpdatesPerFrame == -1)
            {
                while (mState != SimulationState.INACTIVE)
                {
                    RunSimulation();
                }
            }
            else
            {
                // Any other value runs at most that many steps per call; 0, or a negative value
                // other than -1, makes no progress.
                for (int i = 0; i < mUpdatesPerFrame && mState != SimulationState.INACTIVE; i++)
                {
                    RunSimulation();
                }
            }
        }
    }

    public bool IsActive()
    {
        return (mState != SimulationState.INACTIVE);
    }

    public void Simulate(SimulationDoneDelegate doneDelegate, BeyBlade blade0, BeyBlade blade1, int numTimes, int updatesPerFrame = -1)
    {
        // A call made while a batch is running is ignored, callback and blades included.
        if (mState == SimulationState.INACTIVE)
        {
            mDoneDelegate = doneDelegate;

            mResults = new SimulationResults();

            BladeManager.Instance.SetLocalBlade(blade0);
            BladeManager.Instance.SetRemoteBlade(blade1);

            // With numTimes 0 or less, one match still runs, because the count is only tested
            // after it is decremented.
            mSimulationCount = numTimes;
            mUpdatesPerFrame = updatesPerFrame;

            MatchManager.Instance.NewMatch();

            mState = SimulationState.SIMULATING;
        }
    }

    //---------------------------------------------------------------------------

    private void RunSimulation()
    {
        // SIMULATING launches a new round and steps it once. Every later call advances the round
        // by one fixed 0.02 s tick, so results do not depend on real frame time.
        if (mState == SimulationState.SIMULATING)
        {
            GameStateManager.Instance.SwitchToState(BaseState.StateType.LAUNCH, 0);
            GameStateManager.Instance.Update(0.02f);
            mState = SimulationState.SIMULATINGROUND;
        }
        else
        {
            BladeManager.Instance.StartUpdate();
            CameraManager.Instance.StartUpdate();
            ProjectileManager.Instance.StartUpdate();

            TimingManager.Instance.Update(0.02f);
            NetworkConnectionManager.Instance.Update(0.02f);
            GameStateManager.Instance.Update(0.02f);
            AIBrain.Instance.Update(0.02f);
            BladeManager.Instance.Update(0.02f);
            BladeCollider.Instance.Update(0.02f);
            ProjectileManager.Instance.Update(0.02f);
            TrailManager.Instance.Update(0.02f);

            BladeManager.Instance.EndUpdate();
            ProjectileManager.Instance.EndUpdate();
            PlatformCore.UpdateCore(0.02f);
            CameraManager.Instance.Update(0.02f);

            NetworkVariableManager.Instance.CleanOldFrames();

            // RESULTS ends a round. A match may take several rounds, so round times add into
            // mMatchTime until MatchIsOver.
            if (GameStateManager.Instance.GetCurrentState().Type == BaseState.StateType.RESULTS)
            {
                mMatchTime += MatchManager.Instance.GetRoundTime();
                if (MatchManager.Instance.MatchIsOver())
                {
                    //figure out who won
                    int? winner = MatchManager.Instance.GetMatchWinner();

                    // A null winner counts for neither blade. Blade 0 bursts come from GetBurst,
                    // and blade 1 bursts from GetPlayer2BurstWins being above zero.
                    if (winner == 1)
                    {
                        mResults.mBlade0NumWins++;
                        if (MatchManager.Instance.GetBurst())
                        {
                            mResults.mBlade0NumBursts++;
                        }
                    }
                    else if (winner == 2)
                    {
                        mResults.mBlade1NumWins++;
                        if (MatchManager.Instance.GetPlayer2BurstWins() > 0)
                        {
                            mResults.mBlade1NumBursts++;
                        }
                    }

                    //do bookkeeping
                    mResults.mNumSimulations++;

                    float matchTime = mMatchTime;
                    mMatchTime = 0;
                    mResults.mTotalTime += matchTime;

                    if (matchTime < mResults.mShortestMatch)
                    {
                        mResults.mShortestMatch = matchTime;
                    }

                    if (matchTime > mResults.mLongestMatch)
                    {
                        mResults.mLongestMatch = matchTime;
                    }

                    //start a new round
                    AIBrain.Instance.StopMatch();
                    mSimulationCount--;
                    // Tracing numTimes 3: the count goes 3, 2, 1, 0, so the third finished match
                    // takes the else branch and reports.
                    if (mSimulationCount > 0)
                    {
                        MatchManager.Instance.NewMatch();
                    }
                    else
                    {
                        //send results
                        BladeManager.Instance.ClearBlades();
                        CameraManager.Instance.KillCamera();

                        // mNumSimulations is at least 1 here, since it was just incremented.
                        mResults.mAveTime = mResults.mTotalTime / mResults.mNumSimulations;

                        GameStateManager.Instance.SwitchToState(BaseState.StateType.BLADESELECTOR, 0);
                        GameStateManager.Instance.Update(0.02f);

                        // The callback runs before the state goes back to INACTIVE, so inside it
                        // IsActive still returns true and a new Simulate call is ignored.
                        mDoneDelegate(mResults);

                        mResults = null;
                        mState = SimulationState.INACTIVE;
                    }
                }
                else
                {
                    // The match is not over, so return to SIMULATING and let the next call
                    // relaunch for the following round.
                    mState = SimulationState.SIMULATING;
                }
            }
        }
    }
}

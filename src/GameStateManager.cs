/*
 * Runs the game's screen flow as a table of state objects indexed by BaseState.StateType. Change
 * requests go out as STATECHANGE network messages. The registered handler, or
 * SwitchToStateNonNetworked for local-only changes, only records a pending state and parameter;
 * the next Update ends the current state and starts the pending one. NUMSTATES serves both as the
 * "nothing pending" marker and the "no previous state" marker. While BattleSimulator reports
 * active, the Simulate* variants of the state callbacks run instead. Initialize must run before
 * any change is applied, because it builds the table.
 */
using System;
using UnityEngine;

public class GameStateManager
{
    public GameStateManager()
    {

    }

    /// <summary>
    /// Created lazily on first access. Switching only works once Initialize has filled the state
    /// table.
    /// </summary>
    public static GameStateManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new GameStateManager();
            }

            return s_Instance;
        }
    }

    public BaseState.StateType PreviousState
    {
        get { return mPrevState; }
    }

    public void Initialize()
    {
        // The array length is NUMSTATES, so every enum value below it is a valid index. Each slot
        // gets its state object and is told its own type, which Update later reads into
        // mPrevState.
        mStates = new BaseState[(int)BaseState.StateType.NUMSTATES];
        mStates[(int)BaseState.StateType.BLADESELECTOR] = new BladeSelectorState();
        mStates[(int)BaseState.StateType.BLADESELECTOR].SetStateType(BaseState.StateType.BLADESELECTOR);

        mStates[(int)BaseState.StateType.CHOOSEBLADE] = new ChooseBladesState();
        mStates[(int)BaseState.StateType.CHOOSEBLADE].SetStateType(BaseState.StateType.CHOOSEBLADE);

        mStates[(int)BaseState.StateType.LAUNCH] = new LaunchState();
        mStates[(int)BaseState.StateType.LAUNCH].SetStateType(BaseState.StateType.LAUNCH);

        mStates[(int)BaseState.StateType.BATTLE] = new BattleState();
        mStates[(int)BaseState.StateType.BATTLE].SetStateType(BaseState.StateType.BATTLE);

        mStates[(int)BaseState.StateType.RESULTS] = new BattleResultsState();
        mStates[(int)BaseState.StateType.RESULTS].SetStateType(BaseState.StateType.RESULTS);

        mStates[(int)BaseState.StateType.MULTIPLAYERSETUP] = new MultiplayerSetupState();
        mStates[(int)BaseState.StateType.MULTIPLAYERSETUP].SetStateType(BaseState.StateType.MULTIPLAYERSETUP);

        mStates[(int)BaseState.StateType.BATTLEINTRO] = new BattleIntro();
        mStates[(int)BaseState.StateType.BATTLEINTRO].SetStateType(BaseState.StateType.BATTLEINTRO);

        mStates[(int)BaseState.StateType.SCAN] = new ScanState();
        mStates[(int)BaseState.StateType.SCAN].SetStateType(BaseState.StateType.SCAN);

        mStates[(int)BaseState.StateType.INTRO] = new IntroState();
        mStates[(int)BaseState.StateType.INTRO].SetStateType(BaseState.StateType.INTRO);

        mStates[(int)BaseState.StateType.SCAN_UNLOCK] = new ScanUnlockState();
        mStates[(int)BaseState.StateType.SCAN_UNLOCK].SetStateType(BaseState.StateType.SCAN_UNLOCK);

        mStates[(int)BaseState.StateType.STORE] = new StoreState();
        mStates[(int)BaseState.StateType.STORE].SetStateType(BaseState.StateType.STORE);

        mStates[(int)BaseState.StateType.CHOOSEOPPONENT] = new ChooseOpponentState();
        mStates[(int)BaseState.StateType.CHOOSEOPPONENT].SetStateType(BaseState.StateType.CHOOSEOPPONENT);

        mStates[(int)BaseState.StateType.SINGLEPLAYERSETUP] = new SinglePlayerSetupState();
        mStates[(int)BaseState.StateType.SINGLEPLAYERSETUP].SetStateType(BaseState.StateType.SINGLEPLAYERSETUP);

        mStates[(int)BaseState.StateType.TOURNAMENTMENU] = new TournamentMenuState();
        mStates[(int)BaseState.StateType.TOURNAMENTMENU].SetStateType(BaseState.StateType.TOURNAMENTMENU);

        mStates[(int)BaseState.StateType.AVATARTRACKRESULTS] = new AvatarTrackResultsState();
        mStates[(int)BaseState.StateType.AVATARTRACKRESULTS].SetStateType(BaseState.StateType.AVATARTRACKRESULTS);

        mStates[(int)BaseState.StateType.TOURNAMENTPROGRESS] = new TournamentProgressState();
        mStates[(int)BaseState.StateType.TOURNAMENTPROGRESS].SetStateType(BaseState.StateType.TOURNAMENTPROGRESS);

        mStates[(int)BaseState.StateType.TOURNAMENTRESULTS] = new TournamentResultsState();
        mStates[(int)BaseState.StateType.TOURNAMENTRESULTS].SetStateType(BaseState.StateType.TOURNAMENTRESULTS);

        mStates[(int)BaseState.StateType.TRAINING] = new TrainingState();
        mStates[(int)BaseState.StateType.TRAINING].SetStateType(BaseState.StateType.TRAINING);

        mStates[(int)BaseState.StateType.ACHIEVEMENTS] = new AchievementsState();
        mStates[(int)BaseState.StateType.ACHIEVEMENTS].SetStateType(BaseState.StateType.ACHIEVEMENTS);

        mStates[(int)BaseState.StateType.PLAYER_PROFILE] = new PlayerProfileState();
        mStates[(int)BaseState.StateType.PLAYER_PROFILE].SetStateType(BaseState.StateType.PLAYER_PROFILE);

        mStates[(int)BaseState.StateType.BATTLE_MENU] = new BattleMenuState();
        mStates[(int)BaseState.StateType.BATTLE_MENU].SetStateType(BaseState.StateType.BATTLE_MENU);

        mStates[(int)BaseState.StateType.SELECT_BLADE] = new BladeSelectState();
        mStates[(int)BaseState.StateType.SELECT_BLADE].SetStateType(BaseState.StateType.SELECT_BLADE);

        mStates[(int)BaseState.StateType.SELECT_ARENA] = new ArenaSelectState();
        mStates[(int)BaseState.StateType.SELECT_ARENA].SetStateType(BaseState.StateType.SELECT_ARENA);

        mStates[(int)BaseState.StateType.VIDEOS] = new VideosState();
        mStates[(int)BaseState.StateType.VIDEOS].SetStateType(BaseState.StateType.VIDEOS);

        mStates[(int)BaseState.StateType.WBBA_RESULTS] = new WBBAResultsState();
        mStates[(int)BaseState.StateType.WBBA_RESULTS].SetStateType(BaseState.StateType.WBBA_RESULTS);

        mStates[(int)BaseState.StateType.RC] = new RCState();
        mStates[(int)BaseState.StateType.RC].SetStateType(BaseState.StateType.RC);

        mStates[(int)BaseState.StateType.RC_CONNECT] = new RCConnectState();
        mStates[(int)BaseState.StateType.RC_CONNECT].SetStateType(BaseState.StateType.RC_CONNECT);

        mStates[(int)BaseState.StateType.RC_SELECT] = new RCSelectState();
        mStates[(int)BaseState.StateType.RC_SELECT].SetStateType(BaseState.StateType.RC_SELECT);

        mStates[(int)BaseState.StateType.BATTLE_LEAGUE] = new BattleLeagueState();
        mStates[(int)BaseState.StateType.BATTLE_LEAGUE].SetStateType(BaseState.StateType.BATTLE_LEAGUE);

        // Incoming STATECHANGE messages are decoded into a StateChangeMessage and routed to
        // HandleStateChangeMessage, which queues the change rather than applying it.
        NetworkMessageManager.Instance.RegisterMessageHandler((int)NetworkMessageType.STATECHANGE, new StateChangeMessage(), HandleStateChangeMessage);
    }

    /// <summary>
    /// Applies at most one queued change per call, then updates whichever state is current. For
    /// example, after a request for STORE with parameter 3, the next call ends the current state,
    /// starts STORE with 3 and updates it in that same call.
    /// </summary>
    public void Update(float dTime)
    {
        if (!BattleSimulator.Instance.IsActive())
        {
            if (mNextState != BaseState.StateType.NUMSTATES)
            {
                if (mCurrentState != null)
                {
                    // Recorded before EndState so GoBack can return here. The simulated branch
                    // below leaves mPrevState unchanged.
                    mPrevState = mCurrentState.Type;
                    mCurrentState.EndState();
                }
                mCurrentState = mStates[(int)mNextState];
                // Cleared before StartState so that a switch requested from inside StartState
                // stays queued for the next Update instead of being erased.
                mNextState = BaseState.StateType.NUMSTATES;
                mCurrentState.StartState(mNextStateParameter);
            }

            if (mCurrentState != null)
            {
                mCurrentState.Update(dTime);
            }
        }
        else
        {
            // The same switch as above, but through the Simulate* callbacks used while
            // BattleSimulator is active.
            if (mNextState != BaseState.StateType.NUMSTATES)
            {
                if (mCurrentState != null)
                {
                    mCurrentState.SimulateEndState();
                }
                mCurrentState = mStates[(int)mNextState];
                mNextState = BaseState.StateType.NUMSTATES;
                mCurrentState.SimulateStartState(mNextStateParameter);
            }

            if (mCurrentState != null)
            {
                mCurrentState.SimulateUpdate(dTime);
            }
        }
    }

    /// <summary>
    /// Until a state has ended, mPrevState is still NUMSTATES. That request is still sent, and
    /// HandleStateChangeMessage drops it because the index equals the table length.
    /// </summary>
    public void GoBack(int parameter = -1)
    {
        SwitchToState(mPrevState, parameter);
    }

    public void SwitchToStateNonNetworked(BaseState.StateType state, int parameter)
    {
        // A request equal to the pending state or the current state is ignored. A different
        // request before the next Update replaces the pending one, so the last request wins.
        if (mNextState != state)
        {
            if (mCurrentState == null || mCurrentState.Type != state)
            {
                mNextState = state;
                mNextStateParameter = parameter;
            }
        }
    }

    public void SwitchToState(BaseState.StateType state, int parameter = -1)
    {
        // Every switch is sent reliably. BATTLE_MENU and LAUNCH asked for ordered delivery, which
        // SendMessage does not offer, so they go the same way as the others.
        if (state == BaseState.StateType.BATTLE_MENU || state == BaseState.StateType.LAUNCH)
        {
            NetworkMessageManager.Instance.SendMessage((int)NetworkMessageType.STATECHANGE, new StateChangeMessage((int)state, parameter), true);
        }
        else
        {
            NetworkMessageManager.Instance.SendMessage((int)NetworkMessageType.STATECHANGE, new StateChangeMessage((int)state, parameter), true);
        }
        return;
    }

    /// <summary>
    /// Null until the first Update applies a change.
    /// </summary>
    public BaseState GetCurrentState()
    {
        return mCurrentState;
    }

    void HandleStateChangeMessage(NetworkMessageBase message)
    {
        var scm = (StateChangeMessage)message;

        int stateIndex = scm.mState;
        // Drops indices outside the table, including NUMSTATES, and any message that arrives
        // before Initialize has built the table.
        if (mStates == null || stateIndex < 0 || stateIndex >= mStates.Length || mStates[stateIndex] == null)
        {
            return;
        }

        // Same duplicate filtering as SwitchToStateNonNetworked; the message parameter is queued
        // together with the state.
        if (mNextState != (BaseState.StateType)scm.mState)
        {
            if (mCurrentState == null || mCurrentState.Type != (BaseState.StateType)scm.mState)
            {
                mNextState = (BaseState.StateType)scm.mState;
                mNextStateParameter = scm.mParameter;
            }
        }
    }

    /// <summary>
    /// NUMSTATES here means no previous state has been recorded yet.
    /// </summary>
    private BaseState.StateType mPrevState = BaseState.StateType.NUMSTATES;
    /// <summary>
    /// NUMSTATES here means no change is pending.
    /// </summary>
    private BaseState.StateType mNextState = BaseState.StateType.NUMSTATES;

    private BaseState mCurrentState;
    /// <summary>
    /// Handed to StartState of the queued state. Callers that give no parameter pass -1.
    /// </summary>
    private int mNextStateParameter;

    private BaseState[] mStates;

    private static GameStateManager s_Instance;
}

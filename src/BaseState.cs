/// <summary>
/// Base of every screen state that GameStateManager holds. A state is told its own StateType once,
/// then started, updated and ended as the manager switches between states.
/// </summary>
public abstract class BaseState
{
    /// <summary>
    /// One value per state slot in GameStateManager's array, so every registered value stays below
    /// 30. HOME has no state of its own; NUMSTATES means "no state".
    /// </summary>
    public enum StateType
    {
        BLADESELECTOR = 0,
        CHOOSEBLADE = 1,
        LAUNCH = 2,
        BATTLE = 3,
        RESULTS = 4,
        MULTIPLAYERSETUP = 5,
        BATTLEINTRO = 6,
        SCAN = 7,
        INTRO = 8,
        SCAN_UNLOCK = 9,
        STORE = 10,
        CHOOSEOPPONENT = 11,
        SINGLEPLAYERSETUP = 12,
        TOURNAMENTMENU = 13,
        AVATARTRACKRESULTS = 14,
        TOURNAMENTPROGRESS = 15,
        TOURNAMENTRESULTS = 16,
        TRAINING = 17,
        ACHIEVEMENTS = 18,
        PLAYER_PROFILE = 19,
        BATTLE_MENU = 20,
        SELECT_BLADE = 21,
        SELECT_ARENA = 22,
        VIDEOS = 23,
        WBBA_RESULTS = 24,
        RC = 25,
        RC_CONNECT = 26,
        RC_SELECT = 27,
        BATTLE_LEAGUE = 28,
        HOME = 29,
        NUMSTATES = 30
    }

    private StateType mType = StateType.NUMSTATES;

    public BaseState()
    {
    }

    public StateType Type
    {
        get { return mType; }
    }

    public void SetStateType(StateType type)
    {
        mType = type;
    }

    public virtual void StartState(int parameter)
    {
    }

    public virtual void EndState()
    {
    }

    public virtual void Update(float dTime)
    {
    }

    /// <summary>
    /// Leaves this state for another. States override this to fade out and hide their dialogs
    /// first; by default the switch is requested at once.
    /// </summary>
    public virtual void NextState(StateType nextState, int nextStateParameter = -1)
    {
        GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
    }

    /// <summary>
    /// Used instead of StartState while the battle simulator runs. Nothing is shown, so by default
    /// nothing happens.
    /// </summary>
    public virtual void SimulateStartState(int parameter)
    {
    }

    public virtual void SimulateEndState()
    {
    }

    public virtual void SimulateUpdate(float dTime)
    {
    }
}

/// <summary>
/// Event hub of the blade room. "change" is raised on every State assignment ("chooseBlade" or
/// "modifyBlade"); "bladeChange" is raised when the shown blade or one of its variants changes,
/// after CurrentBlade has been refreshed from the room's ChooseBlade.
/// </summary>
public class BladeRoomModel : EventDispatcher
{
    /// <summary>
    /// The three parts the blade room shows.
    /// </summary>
    public class Blade
    {
        public BladeLayer top;
        public BladeDisk middle;
        public BladeDriver bottom;
    }

    private static BladeRoomModel s_Instance;

    private string mState;
    private Blade mCurrentBlade = new Blade();

    public BladeRoomModel()
    {
    }

    public static BladeRoomModel Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new BladeRoomModel();
            }
            return s_Instance;
        }
    }

    public string State
    {
        get { return mState; }
        set
        {
            mState = value;
            DispatchEvent("change");
        }
    }

    public Blade CurrentBlade
    {
        get { return mCurrentBlade; }
    }

    /// <summary>
    /// Reads the shown parts from the current state's ChooseBlade and raises "bladeChange".
    /// </summary>
    public void ChangeBlade()
    {
        ChooseBlade chooseBlade = ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade();
        mCurrentBlade.top = chooseBlade.GetCurrentTop();
        mCurrentBlade.middle = chooseBlade.GetCurrentMiddle();
        mCurrentBlade.bottom = chooseBlade.GetCurrentBottom();
        DispatchEvent("bladeChange");
    }

    /// <summary>
    /// The colour picker has already set the variant on the shown part; the room is told so it
    /// refreshes its swatches and badges.
    /// </summary>
    public void ChangeTopVariant()
    {
        ChangeBlade();
    }

    public void ChangeMiddleVariant()
    {
        ChangeBlade();
    }

    public void ChangeBottomVariant()
    {
        ChangeBlade();
    }

    /// <summary>
    /// Forgets the state and the parts when the blade room closes.
    /// </summary>
    public void Reset()
    {
        mState = null;
        mCurrentBlade = new Blade();
    }
}

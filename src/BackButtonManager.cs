/// <summary>
/// The back buttons currently on screen. A SnappyButton2 marked isBackButton registers while it is
/// enabled. There is no device back key here to press the newest one, so none is kept.
/// </summary>
public class BackButtonManager
{
    private static BackButtonManager s_Instance;

    public BackButtonManager()
    {
    }

    public static BackButtonManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new BackButtonManager();
            }
            return s_Instance;
        }
    }

    public void RegisterButton(SnappyButton2 button)
    {
    }

    public void UnRegister(SnappyButton2 button)
    {
    }
}

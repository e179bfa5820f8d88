using System.Collections.Generic;

/// <summary>
/// The back buttons currently on screen. A SnappyButton2 marked isBackButton registers while it is
/// enabled, and the device back key presses the newest one (DialogManager.Update).
/// </summary>
public class BackButtonManager
{
    private static BackButtonManager s_Instance;

    private List<SnappyButton2> mButtons = new List<SnappyButton2>();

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
        mButtons.Remove(button);
        mButtons.Add(button);
    }

    public void UnRegister(SnappyButton2 button)
    {
        mButtons.Remove(button);
    }

    /// <summary>
    /// Clicks the newest registered back button; false when there is none.
    /// </summary>
    public bool Back()
    {
        if (mButtons.Count == 0)
        {
            return false;
        }

        mButtons[mButtons.Count - 1].OnPointerClick(null);
        return true;
    }
}

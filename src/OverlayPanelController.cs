using UnityEngine;

/// <summary>
/// The dimming overlay behind a pop-up panel: shown by Open and hidden by Close.
/// </summary>
public class OverlayPanelController : MonoBehaviour
{
    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}

using UnityEngine;

/// <summary>
/// The dimming overlay of a full dialog, shown by Open. It goes away with its dialog.
/// </summary>
public class OverlayPanelController2 : MonoBehaviour
{
    public void Open()
    {
        gameObject.SetActive(true);
    }
}

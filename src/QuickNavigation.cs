using UnityEngine;

/// <summary>
/// The quick navigation bar shown over a dialog. Its menu button can be hidden while a dialog
/// (the store, a battle sub-menu) does not allow leaving through it.
/// </summary>
public class QuickNavigation : MonoBehaviour
{
    [SerializeField]
    private GameObject menuButton;

    public bool MenuButtonEnabled
    {
        set { menuButton.SetActive(value); }
    }
}

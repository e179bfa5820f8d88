using UnityEngine;

/// <summary>
/// Choose-mode controls of the blade room: the modify button, which contest blades cannot use.
/// </summary>
public class BladeSelectPanelController : MonoBehaviour
{
	[SerializeField] private SnappyButton2 modifyButton;

	public void Init() {
		modifyButton.Init();
		SetModifyEnabled(true);
	}

	public void Exit() {
		Close();
	}

	public void Open() {
		gameObject.SetActive(true);
	}

	public void Close() {
		gameObject.SetActive(false);
	}

	public void SetModifyEnabled(bool enabled) {
		if (enabled) {
			modifyButton.Enable();
		} else {
			modifyButton.Disable();
		}
	}
}

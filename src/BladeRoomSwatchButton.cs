using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Colour button of one part (layer, disc or driver) in modify mode: shows the part's current
/// swatch colour and holds the colour picker for the part on show, re-pointing it when the room
/// swaps that part.
/// </summary>
public class BladeRoomSwatchButton : MonoBehaviour
{
	[SerializeField] private BladeManager.BladePartType partType;
	[SerializeField] private Image swatchImage;
	[SerializeField] private BladeRoomColorPicker colorPicker;

	private bool _open;
	private BladePart pickerPart;

	public void Open() {
		gameObject.SetActive(true);
		if (!_open) {
			_open = true;
			BladeRoomModel.Instance.AddEventListener("bladeChange", OnBladeChange);
		}
		pickerPart = null;
		OnBladeChange();
		colorPicker.Show();
	}

	public void Close() {
		if (_open) {
			_open = false;
			BladeRoomModel.Instance.RemoveEventListener("bladeChange", OnBladeChange);
		}
		pickerPart = null;
		colorPicker.Hide();
		gameObject.SetActive(false);
	}

	public void SetSwatchColor(Color color) {
		color.a = 1f;
		swatchImage.color = color;
	}

	private void OnBladeChange() {
		BladePart part = GetPart();
		if (part == null || part == pickerPart) {
			return;
		}
		pickerPart = part;
		colorPicker.Init(part);
		SetSwatchColor(part.GetSwatchColor());
	}

	private BladePart GetPart() {
		BladeRoomModel.Blade blade = BladeRoomModel.Instance.CurrentBlade;
		switch (partType) {
		case BladeManager.BladePartType.MIDDLE:
			return blade.middle;
		case BladeManager.BladePartType.BOTTOM:
			return blade.bottom;
		default:
			return blade.top;
		}
	}
}

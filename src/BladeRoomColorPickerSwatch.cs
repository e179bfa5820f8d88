/*
 * Shows one color swatch in the picker: its color, a plain or selected backing, and a lock icon
 * chosen by whether the variant is digital. Clicks are ignored while the swatch is locked or
 * already selected; otherwise a cue plays and OnSwatchClick receives the swatch's ID, which the
 * picker uses to select it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BladeRoomColorPickerSwatch : MonoBehaviour, IPointerClickHandler
{
	public delegate void SwatchClick(int swatchID);

	public GameObject backing;
	public GameObject backingSelected;
	public Image swatchColorImage;
	public GameObject selectedFrame;
	public GameObject lockedIcon;
	public GameObject lockedIconPhysical;
	
	private Color _swatchColor;
	private bool _unlocked;
	private bool _digital;
	public SwatchClick OnSwatchClick;
	private bool _selected;
	/// <summary>
	/// Stays -1 until the picker assigns a variant ID.
	/// </summary>
	private int _id = -1;

	public void Select() {
		backing.SetActive(false);
		backingSelected.SetActive(true);
		selectedFrame.SetActive(true);
		_selected = true;
	}

	public void DeSelect() {
		backing.SetActive(true);
		backingSelected.SetActive(false);
		selectedFrame.SetActive(false);
		_selected = false;
	}
	
	public Color SwatchColor {
		get {
			return _swatchColor;
		}
		// The stored color is opaque too, so the getter, which the picker copies into its own
		// image, returns the opaque color.
		set {
			_swatchColor = value;
			// HACK to keep alpha from screwing with color swatches
			_swatchColor.a = 1;
			swatchColorImage.color = _swatchColor;
		}
		
	}
	
	public int ID {
		get {
			return _id;
		}
		set {
			_id = value;
		}
	}
	
	public bool Unlocked { 
		get {
			return _unlocked;
		}
		
		// The lock icon shown depends on Digital at the moment of assignment, so Digital must be
		// set first, as BuildSwatches does.
		set {
			//if unlocked then remove the locked icon
			if (Digital) {
				lockedIconPhysical.SetActive(false);
				lockedIcon.SetActive(!value);
			} else {
				lockedIcon.SetActive(false);
				lockedIconPhysical.SetActive(!value);
			}
			_unlocked = value;
		}
	}
	
	public bool Digital {
		get {
			return _digital;
		}
		set {
			_digital = value;
		}
	}
	
	/// <summary>
	/// Layout width is read from the backing's sizeDelta.
	/// </summary>
	public float Width {
		get {
			return backing.GetComponent<RectTransform>().sizeDelta.x;
		}
	}
	
    public void OnPointerClick(PointerEventData eventData) {
		if (!_unlocked || _selected) return;
		AudioManager.Instance.PlayCue ("Audio/Cues/Button_Arrow");
		if (OnSwatchClick != null) {
			OnSwatchClick(ID);
		}
	}
}

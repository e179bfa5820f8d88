/*
 * Lets the player pick one of the switch options attached to a blade part. LoadPart maps each
 * switch type to its button and to its index among the part's BladePartSwitch components. It shows
 * only the buttons that part offers and places a preview copy of the part under the container for
 * its kind. A button click goes through SelectOption, which sets SelectedIndex, raises
 * SelectedIndexChanged and redraws the frame, icons and label. ModifySwitches then copies the
 * index into the slot for the loaded part's kind.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class PartSwitcher : MonoBehaviour {
    public Button AttackButton;
    public Button StaminaButton;
    public Button DefenseButton;
    public Button LeftSpinButton;
    public Button RightSpinButton;

    public Transform TopContainer;
    public Transform MiddleContainer;
    public Transform BottomContainer;

    public Fuse Fuse;

    public GameObject PlusIcon;
    public GameObject SpinLeftIcon;
    public GameObject SpinRightIcon;
    public Text BonusText;

    private Dictionary<BladePartSwitch.SwitchType, Button> _buttonMap;
    /// <summary>
    /// Maps each switch type to its index in _options; if two options share a type, the later one
    /// wins.
    /// </summary>
    private Dictionary<BladePartSwitch.SwitchType, int> _indexMap;
    private Dictionary<BladePartSwitch.SwitchType, GameObject> _selectedFrames;
    private BladePart _part;
    private BladePartSwitch[] _options;
    private BladePart _preview;

    public int SelectedIndex { get; private set; }

    public event EventHandler SelectedIndexChanged;

    public void LoadPart(BladePart part, float delay) {
        SetPartsShowing(true);
        this.Fuse.delay = delay;
        // The buttons keep their listeners from the first load, so later loads add none.
        bool firstLoad = _buttonMap == null;
        _buttonMap = new Dictionary<BladePartSwitch.SwitchType, Button>();
        _buttonMap[BladePartSwitch.SwitchType.AddAttack] = AttackButton;
        _buttonMap[BladePartSwitch.SwitchType.AddStamina] = StaminaButton;
        _buttonMap[BladePartSwitch.SwitchType.AddDefense] = DefenseButton;
        _buttonMap[BladePartSwitch.SwitchType.SpinLeft] = LeftSpinButton;
        _buttonMap[BladePartSwitch.SwitchType.SpinRight] = RightSpinButton;

        _selectedFrames = new Dictionary<BladePartSwitch.SwitchType, GameObject>();

        foreach (var entry in _buttonMap) {
            BladePartSwitch.SwitchType type = entry.Key;

            if (firstLoad) {
                // type is declared inside the loop, so each lambda captures its own switch type
                // rather than the last one.
                entry.Value.onClick.AddListener(() => SelectOption(type));
            }

            // Each button needs a child named SelectedFrame; without one, frame is null and the
            // next line throws.
            Transform frame = entry.Value.transform.Find("SelectedFrame");
            _selectedFrames[entry.Key] = frame.gameObject;
        }

        _indexMap = new Dictionary<BladePartSwitch.SwitchType, int>();
        _options = part.GetComponents<BladePartSwitch>();

        // All buttons are hidden first, so a type the part lacks stays hidden and cannot reach
        // SelectOption with a key missing from _indexMap.
        foreach (var button in _buttonMap.Values) {
            button.gameObject.SetActive(false);
        }

        // Example: options [SpinLeft, AddAttack] show those two buttons and map SpinLeft to 0 and
        // AddAttack to 1.
        for (int i = 0; i < _options.Length; ++i) {
            BladePartSwitch entry = _options[i];
            _buttonMap[entry.Type].gameObject.SetActive(true);
            _indexMap[entry.Type] = i;
        }


        _part = part;
        // An index chosen for an earlier part may be past this part's options.
        SelectedIndex = 0;

        // The preview is a copy showing the part's current variant, moved onto this object's
        // layer. It is parented under the container for its kind, keeping its local values, then
        // centred. The earlier part's copy is destroyed first.
        if (_preview != null) {
            Destroy(_preview.gameObject);
        }
        var clone = Instantiate(part);
        _preview = clone;
        clone.SetVariant(part.CurrentVariant);
        Utility.SetLayer(clone.transform, gameObject.layer);

        if (clone is BladeLayer) {
            clone.transform.SetParent(TopContainer, false);
        }
        else if (clone is BladeDisk) {
            clone.transform.SetParent(MiddleContainer, false);
        }
        else if (clone is BladeDriver) {
            clone.transform.SetParent(BottomContainer, false);
        }

        clone.transform.localPosition = Vector3.zero;
        // With SelectedIndex at 0, the part needs at least one BladePartSwitch, or the lookup here
        // runs past the array.
        UpdateSelectedFrame();
    }

    public void ModifySwitches(ref int topSwitch, ref int middleSwitch, ref int bottomSwitch) {
        // Only the slot for the loaded part's kind is written; the other two keep what the caller
        // passed in.
        if (_part is BladeLayer) {
            topSwitch = SelectedIndex;
        }
        else if (_part is BladeDisk) {
            middleSwitch = SelectedIndex;
        }
        else if (_part is BladeDriver) {
            bottomSwitch = SelectedIndex;
        }
    }

    public void SetPartsShowing(bool showing)
    {
        TopContainer.gameObject.SetActive(showing);
        MiddleContainer.gameObject.SetActive(showing);
        BottomContainer.gameObject.SetActive(showing);
    }

    /// <summary>
    /// Shows the frame of the selected option's button and picks the matching icon: the plus for
    /// stat bonuses and a spin arrow for direction. The label comes from the translator in upper
    /// case.
    /// </summary>
    private void UpdateSelectedFrame() {
        foreach (GameObject frame in _selectedFrames.Values) {
            frame.SetActive(false);
        }

        var type = _options[SelectedIndex].Type;
        _selectedFrames[type].SetActive(true);

        SpinLeftIcon.SetActive(false);
        SpinRightIcon.SetActive(false);
        PlusIcon.SetActive(false);
        switch (type)
        {
			case BladePartSwitch.SwitchType.AddAttack:
				PlusIcon.SetActive(true);
                BonusText.text = Translator.Instance.Token("common_attack").ToUpper();
                break;
			case BladePartSwitch.SwitchType.AddDefense:
				PlusIcon.SetActive(true);
                BonusText.text = Translator.Instance.Token("common_defense").ToUpper();
                break;
			case BladePartSwitch.SwitchType.AddStamina:
				PlusIcon.SetActive(true);
                BonusText.text = Translator.Instance.Token("common_stamina").ToUpper();
                break;
			case BladePartSwitch.SwitchType.SpinLeft:
				SpinLeftIcon.SetActive(true);
                BonusText.text = Translator.Instance.Token("sst_spin_left").ToUpper();
                break;
			case BladePartSwitch.SwitchType.SpinRight:
				SpinRightIcon.SetActive(true);
                BonusText.text = Translator.Instance.Token("sst_spin_right").ToUpper();
                break;
		}
        
    }

    public void SelectOption(BladePartSwitch.SwitchType type) {
        SelectedIndex = _indexMap[type];

        // Listeners run before the frame and icons are redrawn.
        if (SelectedIndexChanged != null) {
            SelectedIndexChanged(this, EventArgs.Empty);
        }

        UpdateSelectedFrame();

        AudioManager.Instance.PlayCue("Audio/Cues/Button_Arrow", 0, true);
    }
}

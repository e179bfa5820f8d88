/*
 * Picks an opponent level with a zero-based slider that is shown one-based, and shows part and
 * alias names. Init creates the dispatcher, so it must run before LevelChange fires "change".
 * Update grows a mask to the width of the part label.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpponentLevelSelect : MonoBehaviour {
	[HideInInspector]
	public EventDispatcher dispatch;

	[SerializeField]
	private Slider slider;

    [SerializeField]
    private Text partText;
    [SerializeField]
    private RectTransform partNameRect;
    [SerializeField]
    private Text levelText;
	[SerializeField]
	private AliasNamePanel AliasPanel;

	private string _currentPartName = string.Empty;

	private BasicTween maskTween;
	private float _contentWidth;

	public void Init() {
		dispatch = new EventDispatcher();
		Level = 1;
	}

	public void UpdatePart(string partName) {
        // Names that differ only in case count as the same and change nothing.
        if (_currentPartName.ToLower() == partName.ToLower()) {
            return;
        }
		_currentPartName = partName;
        // Zeroing the width makes Update restart the mask animation for the new label.
        _contentWidth = 0;
        partText.text = partName.ToUpper();
    }


    public void UpdateAlias(string aliasName)
    {
        // An empty alias closes the panel; any other text is shown in it.
        if (aliasName == string.Empty)
        {
            AliasPanel.Close();
        }
        else {
            AliasPanel.UpdateContent(aliasName, true);
        }
    }


    public void Update()
    {
        float targetWidth = partText.GetComponent<RectTransform>().sizeDelta.x;
        if (targetWidth != _contentWidth)
        {
            _contentWidth = targetWidth;
            // The mask eases from 0 to the label width plus 10, so a 120-wide label gives 130,
            // over half a second.
            maskTween = new BasicTween(0.0f, _contentWidth + 10, 0.5f, Ease.ExpoEaseOut, 0f);
            partNameRect.sizeDelta = new Vector2(maskTween.value, partNameRect.sizeDelta.y);
        }

        if (maskTween != null)
        {
            float maskValue = maskTween.Update();
            partNameRect.sizeDelta = new Vector2(maskValue, partNameRect.sizeDelta.y);
        }
    }

	public void LevelChange() {
		levelText.text = (slider.value + 1).ToString();
		dispatch.DispatchEvent("change");
	}

	public int Level {
		get {
			return (int)slider.value + 1;
		}
		set {
			slider.value = value - 1;
		}
	}
}

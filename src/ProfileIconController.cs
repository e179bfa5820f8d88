using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's profile icon: the chosen icon sprite in the chosen colour, with the Beymaster
/// level beside it.
/// </summary>
public class ProfileIconController : MonoBehaviour {

	[SerializeField] private Image iconImage;
	[SerializeField] private Text levelText;

	public void Init (int iconId, Color color, int level) {
		iconImage.sprite = PlayerProfileModel.Instance.GetIconById(iconId);
		iconImage.color = color;
		SetLevel(level);
	}

	/// <summary>
	/// Re-reads the Beymaster level after a level-up.
	/// </summary>
	public void RefreshLevel () {
		SetLevel(BeymasterManager.Instance.Level);
	}

	private void SetLevel (int level) {
		levelText.text = level.ToString();
	}
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stat comparison shown while a blade is modified: for attack, defense and stamina, one bar for
/// the blade as it was and one for the modified blade, with the difference as a signed number.
/// Animated bars ease toward their value; others snap. A bar is full at BladeRoomStats.kMaxStat.
/// </summary>
public class BladeRoomModifyStatsController : MonoBehaviour
{
	/// <summary>
	/// Share of the remaining distance an animated bar covers per second.
	/// </summary>
	public const float kBarSpeed = 8f;

	[SerializeField] private Image attackBaseBar;
	[SerializeField] private Image attackModifiedBar;
	[SerializeField] private Text attackDifferenceText;
	[SerializeField] private Image defenseBaseBar;
	[SerializeField] private Image defenseModifiedBar;
	[SerializeField] private Text defenseDifferenceText;
	[SerializeField] private Image staminaBaseBar;
	[SerializeField] private Image staminaModifiedBar;
	[SerializeField] private Text staminaDifferenceText;

	public void Init() {
		Close();
	}

	public void Open() {
		gameObject.SetActive(true);
	}

	public void Close() {
		gameObject.SetActive(false);
	}

	public void UpdateStats(BladeManager.BladeStats baseStats, BladeManager.BladeStats modifiedStats, bool animate) {
		ShowStat(baseStats.Attack, modifiedStats.Attack, attackBaseBar, attackModifiedBar, attackDifferenceText, animate);
		ShowStat(baseStats.Defense, modifiedStats.Defense, defenseBaseBar, defenseModifiedBar, defenseDifferenceText, animate);
		ShowStat(baseStats.Stamina, modifiedStats.Stamina, staminaBaseBar, staminaModifiedBar, staminaDifferenceText, animate);
	}

	/// <summary>
	/// Rounded to one decimal: 0.26 shows as "+0.3", -0.1 as "-0.1" and none as "0".
	/// </summary>
	private void ShowStat(float baseValue, float modifiedValue, Image baseBar, Image modifiedBar, Text differenceText, bool animate) {
		float baseFill = Mathf.Clamp01(baseValue / BladeRoomStats.kMaxStat);
		float modifiedFill = Mathf.Clamp01(modifiedValue / BladeRoomStats.kMaxStat);
		if (animate) {
			float step = Mathf.Clamp01(kBarSpeed * Time.deltaTime);
			baseBar.fillAmount = Mathf.Lerp(baseBar.fillAmount, baseFill, step);
			modifiedBar.fillAmount = Mathf.Lerp(modifiedBar.fillAmount, modifiedFill, step);
		} else {
			baseBar.fillAmount = baseFill;
			modifiedBar.fillAmount = modifiedFill;
		}

		float difference = (float)System.Math.Round(modifiedValue - baseValue, 1);
		if (difference > 0f) {
			differenceText.text = "+" + difference.ToString("0.0");
		} else if (difference < 0f) {
			differenceText.text = difference.ToString("0.0");
		} else {
			differenceText.text = "0";
		}
	}
}

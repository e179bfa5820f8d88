using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stat bars of the blade on show in the blade room (attack, defense, stamina, weight, agility,
/// burst), refreshed on every blade change. A bar is full at kMaxStat.
/// </summary>
public class BladeRoomStats : MonoBehaviour
{
	/// <summary>
	/// The stat value that fills a bar.
	/// </summary>
	public const float kMaxStat = 3f;

	[SerializeField] private Image attackBar;
	[SerializeField] private Image defenseBar;
	[SerializeField] private Image staminaBar;
	[SerializeField] private Image weightBar;
	[SerializeField] private Image agilityBar;
	[SerializeField] private Image burstBar;

	private BladeManager.BladeStats stats = new BladeManager.BladeStats();
	private float openDelay;

	public void Init() {
		BladeRoomModel.Instance.AddEventListener("bladeChange", OnBladeChange);
	}

	public void Exit() {
		BladeRoomModel.Instance.RemoveEventListener("bladeChange", OnBladeChange);
	}

	/// <summary>
	/// The bars appear once the delay has passed.
	/// </summary>
	public void Open(float delay) {
		openDelay = delay;
		gameObject.SetActive(true);
		SetBarsVisible(delay <= 0f);
		OnBladeChange();
	}

	public void Close() {
		gameObject.SetActive(false);
	}

	private void Update() {
		if (openDelay > 0f) {
			openDelay -= Time.deltaTime;
			if (openDelay <= 0f) {
				SetBarsVisible(true);
			}
		}
	}

	private void OnBladeChange() {
		BladeRoomModel.Blade blade = BladeRoomModel.Instance.CurrentBlade;
		if (blade.top == null) {
			return;
		}

		stats.SetStats(blade.top, blade.middle, blade.bottom);
		attackBar.fillAmount = Mathf.Clamp01(stats.Attack / kMaxStat);
		defenseBar.fillAmount = Mathf.Clamp01(stats.Defense / kMaxStat);
		staminaBar.fillAmount = Mathf.Clamp01(stats.Stamina / kMaxStat);
		weightBar.fillAmount = Mathf.Clamp01(stats.Weight / kMaxStat);
		agilityBar.fillAmount = Mathf.Clamp01(stats.Agility / kMaxStat);
		burstBar.fillAmount = Mathf.Clamp01(stats.Burst / kMaxStat);
	}

	private void SetBarsVisible(bool visible) {
		attackBar.gameObject.SetActive(visible);
		defenseBar.gameObject.SetActive(visible);
		staminaBar.gameObject.SetActive(visible);
		weightBar.gameObject.SetActive(visible);
		agilityBar.gameObject.SetActive(visible);
		burstBar.gameObject.SetActive(visible);
	}
}

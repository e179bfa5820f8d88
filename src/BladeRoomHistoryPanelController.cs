using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Battle record of the blade slot on show in the blade room: its spirit icon and its wins,
/// losses, draws and bursts.
/// </summary>
public class BladeRoomHistoryPanelController : MonoBehaviour
{
	[SerializeField] private SpiritIcon spiritIcon;
	[SerializeField] private Text winsText;
	[SerializeField] private Text lossesText;
	[SerializeField] private Text drawsText;
	[SerializeField] private Text burstsText;

	private string currentSpirit;

	/// <summary>
	/// The spirit thumb the icon shows, or null before the first UpdateSpirit.
	/// </summary>
	public string CurrentSpirit {
		get {
			return currentSpirit;
		}
	}

	public void Init() {
		currentSpirit = null;
	}

	public void Exit() {
		currentSpirit = null;
	}

	public void Open() {
		gameObject.SetActive(true);
	}

	public void Close() {
		gameObject.SetActive(false);
	}

	public void UpdateSpirit(string spiritThumb) {
		currentSpirit = spiritThumb;
		spiritIcon.iconName = spiritThumb;
	}

	public void UpdateContent(PlayerSaveDataManager.BladeSlot slot) {
		winsText.text = slot.mWins.ToString("#,##0");
		lossesText.text = slot.mLosses.ToString("#,##0");
		drawsText.text = slot.mDraws.ToString("#,##0");
		burstsText.text = slot.mBursts.ToString("#,##0");
	}
}

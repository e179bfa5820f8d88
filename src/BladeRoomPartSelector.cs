using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Label of the disc or driver being chosen in modify mode: the part's name (with its alias below
/// when it has one), its level, and badges for switch strike (SST), sling shock and rip fire.
/// </summary>
public class BladeRoomPartSelector : MonoBehaviour
{
	[SerializeField] private Text partNameText;
	[SerializeField] private Text aliasText;
	[SerializeField] private Text levelText;
	[SerializeField] private GameObject sstBadge;
	[SerializeField] private GameObject slingShockBadge;
	[SerializeField] private GameObject ripFireBadge;

	public void Init() {
		SetSST(false);
		SetIsSlingShock(false);
		SetIsRipFire(false);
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

	public void UpdateContent(string partName, string aliasName, int level) {
		partNameText.text = partName.ToUpper();
		aliasText.gameObject.SetActive(!string.IsNullOrEmpty(aliasName));
		aliasText.text = string.IsNullOrEmpty(aliasName) ? string.Empty : aliasName.ToUpper();
		levelText.text = Translator.Instance.Token("common_level") + " " + level.ToString();
	}

	public void SetSST(bool sst) {
		sstBadge.SetActive(sst);
	}

	public void SetIsSlingShock(bool slingShock) {
		slingShockBadge.SetActive(slingShock);
	}

	public void SetIsRipFire(bool ripFire) {
		ripFireBadge.SetActive(ripFire);
	}
}

using UnityEngine;

/// <summary>
/// Headline of the blade room in choose mode: the plain label, or the switch-strike (SST) label
/// and the contest label for blades that have them.
/// </summary>
public class BladeRoomHeadlineController : MonoBehaviour
{
	[SerializeField] private GameObject defaultLabel;
	[SerializeField] private GameObject sstLabel;
	[SerializeField] private GameObject contestLabel;

	public void Init() {
		ChangeContent(false, false);
	}

	public void ShowPanel() {
		gameObject.SetActive(true);
	}

	public void HidePanel() {
		gameObject.SetActive(false);
	}

	public void ChangeContent(bool sst, bool contest) {
		sstLabel.SetActive(sst);
		contestLabel.SetActive(contest);
		defaultLabel.SetActive(!sst && !contest);
	}
}

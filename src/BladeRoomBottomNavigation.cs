/*
 * Shows the blade room's bottom buttons for the model's current state: scan, spirit track and
 * battle in chooseBlade, cancel and save in modifyBlade. Init subscribes to the model's change
 * event and Exit removes the subscription; any other state leaves the buttons as they were.
 */
using UnityEngine;

public class BladeRoomBottomNavigation : MonoBehaviour
{
	[SerializeField] private SnappyButton2	scanButton;
	[SerializeField] private SnappyButton2	spiritTrackButton;
	[SerializeField] private SnappyButton2	cancelButton;
	[SerializeField] private SnappyButton2	saveButton;
	[SerializeField] private SnappyButton2	battleButton;
	
	private BladeRoomModel model;
	
	public void Init() {
		model = BladeRoomModel.Instance;
		model.AddEventListener("change", OnModelChange);
		spiritTrackButton.Init();
	}
	
	public void Exit() {
		model.RemoveEventListener("change", OnModelChange);
	}
	
	private void OnModelChange() {
		switch (model.State) {
		case "chooseBlade":
			spiritTrackButton.gameObject.SetActive(true);
			scanButton.gameObject.SetActive(true);
			battleButton.gameObject.SetActive(true);
			cancelButton.gameObject.SetActive(false);
			saveButton.gameObject.SetActive(false);
			break;
		case "modifyBlade":
			spiritTrackButton.gameObject.SetActive(false);
			scanButton.gameObject.SetActive(false);
			battleButton.gameObject.SetActive(false);
			cancelButton.gameObject.SetActive(true);
			saveButton.gameObject.SetActive(true);
			break;
		}
	}
	
	/// <summary>
	/// Contest mode hides the spirit track button, but only while choosing a blade; the next change
	/// event in chooseBlade shows it again.
	/// </summary>
	public void SetContenstMode(bool isContestMode)
	{
		if (model.State == "chooseBlade") {
			spiritTrackButton.gameObject.SetActive(!isContestMode);
		}
	}
}

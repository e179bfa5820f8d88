/*
 * Toggles whether the player accepts friend invites. Init copies the saved AcceptsInvites flag
 * into the icon, and each click flips both the icon and the save manager's flag at once. Save
 * writes player data only when the toggle has been clicked at least once.
 */
using UnityEngine;
using UnityEngine.UI;

public class AllowFriendRequestsToggle : MonoBehaviour 
{
	public GameObject SelectedIcon;

	private bool doesAcceptRequests = true;
	private bool doSave = false;

	public void Init()
	{
		var playerSaveManager = PlayerSaveDataManager.Instance;
		
		if (playerSaveManager.AcceptsInvites)
		{
			doesAcceptRequests = true;
			SelectedIcon.SetActive (true);
		} 
		else
		{
			doesAcceptRequests = false;
			SelectedIcon.SetActive (false);
		}
	}

	public void Save()
	{
		if (doSave)
		{
			PlayerSaveDataManager.Instance.SavePlayerData (true);
		}
	}

	public void OnClick()
	{
		if (doesAcceptRequests)
		{
			doesAcceptRequests = false;
			SelectedIcon.SetActive (false);

			PlayerSaveDataManager.Instance.AcceptsInvites = false;
		}
		else
		{
			doesAcceptRequests = true;
			SelectedIcon.SetActive (true);

			PlayerSaveDataManager.Instance.AcceptsInvites = true;
		}

		// From now on Save writes data; nothing here clears the flag afterwards.
		doSave = true;	
	}
}

/*
 * Shows the player's user name with all "#" characters removed. Init shows the panel only when a
 * name exists, and Update polls each frame and rewrites the label when the name changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserNamePanel : MonoBehaviour
{
	[SerializeField] private Text userNameText;
	private string _userName = "";

	public void Init()
	{
		if (PlayerSaveDataManager.Instance.HasUserName ())
		{
			SetUserName ();
			gameObject.SetActive (true);
		}
		else
		{
			gameObject.SetActive (false);
		}
	}

	public void Update()
	{
		if (_userName != PlayerSaveDataManager.Instance.UserName)
		{
			SetUserName();
		}
	}

	private void SetUserName()
	{
		userNameText.text = PlayerSaveDataManager.Instance.UserName.Replace ("#", "");
		// Caches the raw name, not the stripped text, so Update's comparison matches the source
		// value.
		_userName = PlayerSaveDataManager.Instance.UserName;
	}
}

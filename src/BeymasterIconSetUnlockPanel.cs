/*
 * Shows a set of unlocked player icons, unlocking each id in the reward and saving once
 * afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

public class BeymasterIconSetUnlockPanel : MonoBehaviour
{
	public Text HeadlineText;
	
	public Text SubheadlineText;
	
	public Image[] Icons;
	
	
	public void Init(BeymasterLevelUnlock unlock)
	{
		HeadlineText.text = Translator.Instance.Token("beymaster_unlock_icon_set_headline");
		SubheadlineText.text = Translator.Instance.Token("beymaster_unlock_icon_set");
		// Fills Icons in order, one per unlock id, so the Icons array must be at least as long as
		// the unlock list.
		for (int i = 0; i < unlock.UnlockIdList.Count; i++)
		{
			int iconId = unlock.UnlockIdList[i];
			Icons[i].sprite = PlayerProfileModel.Instance.GetIconById(iconId);
			PlayerSaveDataManager.Instance.UnlockPlayerIcon(iconId);
		}
		PlayerSaveDataManager.Instance.SavePlayerData(true);
	}

	public void Open()
	{
		gameObject.SetActive(true);
	}
	
	public void Close()
	{
		gameObject.SetActive(false);
	}
}

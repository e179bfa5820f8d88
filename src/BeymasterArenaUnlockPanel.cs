/*
 * Shows an arena unlocked by a level reward, marks it unlocked, makes it the current arena and
 * saves.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable
public class BeymasterArenaUnlockPanel : MonoBehaviour
{
	public Text HeadlineText;
	
	public Text SubheadlineText;
	
	public Image ArenaImage;

	public void Init(BeymasterLevelUnlock unlock)
	{
		// Only the first id in the unlock list is used.
		int arenaId = unlock.UnlockIdList[0];
		LoadArena(arenaId);
		PlayerSaveDataManager.Instance.UnlockArena(arenaId);
		PlayerSaveDataManager.Instance.CurrentArena = arenaId;
		PlayerSaveDataManager.Instance.SavePlayerData();
	}
	
	public void Open()
	{
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}
	
	private void LoadArena(int id)
	{
		ArenaDesc[] arenaDescs = ArenaManager.Instance.GetArenaDescs();
		// Every description is checked, so if ids repeat the last match sets the image and texts.
		foreach (ArenaDesc arenaDesc in arenaDescs)
		{
			if (arenaDesc.Id == id)
			{
				Sprite thumbnail = Resources.Load<Sprite>("UI/ArenaIcons/Thumbs/" + arenaDesc.Thumbnail);
				ArenaImage.sprite = thumbnail;
				string arenaName = arenaDesc.ArenaName;
				// Strips the two fixed words from the stored name, so "DIGITAL X BEYSTADIUM" is
				// shown as "X".
				arenaName = arenaName.Replace("DIGITAL ", string.Empty);
				arenaName = arenaName.Replace(" BEYSTADIUM", string.Empty);
				HeadlineText.text = arenaName;
				SubheadlineText.text = Translator.Instance.Token("beymaster_unlock_arena");
			}
		}
	}
}

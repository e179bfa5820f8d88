/*
 * Every 5 seconds, starting on the first frame because timer begins at 0, checks whether the store
 * is empty or its sale period has run out. If so, and the items were viewed and the store is not
 * sold out, the viewed flag is cleared and saved. The badge shows whenever that flag is false.
 */
using System;
using UnityEngine;

public class StoreRefreshChecker : MonoBehaviour {

	public const float REFRESH_TIME = 5f;

	[SerializeField] private GameObject badge;

	private float timer;

	private void Update () {
		if (timer <= 0f) {
			timer = REFRESH_TIME;
			CheckStoreRefresh();
		} else {
			timer -= Time.deltaTime;
		}
	}

	public void HideBadge () {
		badge.SetActive(false);
	}

	private void CheckStoreRefresh () {
		DateTime now = DateTime.Now;
		PlayerSaveDataManager.StoreList storeItemList = PlayerSaveDataManager.Instance.GetStoreItemList();
		float itemCount = storeItemList.GetNumberItems();

		// Check if store needs refreshed
		if (itemCount == 0 || now.Subtract(storeItemList.TimeSaleStart).TotalSeconds >= StoreDialog.kStoreSaleDuration) {
			if (PlayerSaveDataManager.Instance.NewStoreItemsViewed && !PlayerSaveDataManager.Instance.StoreSoldOut) {
				PlayerSaveDataManager.Instance.NewStoreItemsViewed = false;
				PlayerSaveDataManager.Instance.SavePlayerData(false);
			}
		}

		if (!PlayerSaveDataManager.Instance.NewStoreItemsViewed) {
			badge.SetActive(true);
		} else {
			badge.SetActive(false);
		}
	}
}

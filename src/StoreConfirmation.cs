using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Confirm step of the store: shows the picked product (a copy of the tile's model in the part
/// overlay, or the arena thumbnail) with its price. Confirming buys it through StoreModel when the
/// coins cover the price, plays the purchase animation and returns to the overview; cancelling
/// returns to the overview at once.
/// </summary>
public class StoreConfirmation : MonoBehaviour {

	/// <summary>
	/// Seconds the purchase animation plays before the overview comes back.
	/// </summary>
	public const float PURCHASE_DISPLAY_TIME = 0.75f;

	[SerializeField] private StorePartOverlayDisplay partOverlay;
	[SerializeField] private StorePurchaseButton purchaseButton;
	[SerializeField] private GameObject arenaContainer;
	[SerializeField] private Image arenaIcon;
	[SerializeField] private Text arenaNameText;
	[SerializeField] private GameObject notEnoughCoins;

	private bool _open;
	private bool _purchasing;
	private GameObject _product;

	public bool IsOpen {
		get {
			return _open;
		}
	}

	public void Open (GameObject blade, BladeConfiguration configuration, ArenaDesc arena, int price) {
		gameObject.SetActive(true);
		_open = true;
		_purchasing = false;

		purchaseButton.SetPrice(price);
		bool canAfford = StoreModel.Instance.CanAfford();
		purchaseButton.gameObject.SetActive(canAfford);
		notEnoughCoins.SetActive(!canAfford);

		if (arena != null) {
			partOverlay.Close();
			arenaContainer.SetActive(true);
			arenaIcon.sprite = Resources.Load<Sprite>("UI/ArenaIcons/Thumbs/" + arena.Thumbnail);
			arenaNameText.text = arena.ArenaName.ToUpper();
			_product = null;
		} else {
			arenaContainer.SetActive(false);
			// The overlay gets its own copy, so the tile keeps its model for the overview.
			_product = BladeManager.Instance.CopyBlade(blade);
			partOverlay.Init(_product.transform.GetChild(0).GetComponent<BladePart>(), _product);
			partOverlay.Open();
		}
	}

	public void Close () {
		_open = false;
		_purchasing = false;
		partOverlay.Close();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Purchase button: buys the product, then shows the overview once the animation has played.
	/// </summary>
	public void OnPurchaseClick () {
		if (_purchasing) {
			return;
		}
		if (!StoreModel.Instance.Purchase()) {
			return;
		}
		_purchasing = true;
		if (_product != null) {
			partOverlay.Purchase();
		}
		StartCoroutine(ReturnToOverview());
	}

	/// <summary>
	/// Cancel button.
	/// </summary>
	public void OnCancelClick () {
		if (_purchasing) {
			return;
		}
		StoreModel.Instance.Mode = "overview";
	}

	private IEnumerator ReturnToOverview () {
		yield return new WaitForSeconds(PURCHASE_DISPLAY_TIME);
		StoreModel.Instance.Mode = "overview";
	}
}

/*
 * Drives one store tile that sells a full blade built from a configuration, a single part in a
 * given variant, or an arena, each set up by its own Init overload. Every Init re-enables the
 * tile, fills the price and name, and disables it again when the cost is zero. Open plays a
 * delayed scale-in tween that Update applies, revealing the holder and tile once the tween starts
 * and marking the tile open on the tween's complete event. OnClick hands the tile's holder, price,
 * arena and configuration to StoreModel and sets its Mode.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class StoreProductController : MonoBehaviour {

	[HideInInspector] public BladePart mainPart;
	[HideInInspector] public BladePart middlePart;
	[HideInInspector] public BladePart bottomPart;
	[HideInInspector] public int price;
	[HideInInspector] public ArenaDesc arenaDesc;
	[HideInInspector] public BladeConfiguration bladeConfiguration;

	[SerializeField] private Text productText;
	[SerializeField] private RectTransform panelRect;
	[SerializeField] private Text priceText;
	[SerializeField] private Image priceIcon;
	[SerializeField] private GameObject productContainer;
	[SerializeField] private GameObject bladeHolder;
	[SerializeField] private GameObject blueBottom;
	[SerializeField] private GameObject grayBottom;
	[SerializeField] private Image arenaIcon;
	[SerializeField] private GameObject alternateSkinLabel;
	[SerializeField] private RectTransform altSkinTextRect;
	[SerializeField] private RectTransform altSkinTextBacking;
	public GameObject SSTLogo;

	private BasicTween scaleTween;
	/// <summary>
	/// False until the open tween raises complete; while false, Update keeps driving the tile's
	/// scale from scaleTween.
	/// </summary>
	private bool _open;
	private bool _disabled;
	/// <summary>
	/// Spark effect created by the configuration Init when the bottom part has RipFire; both blade
	/// Inits destroy any earlier one first.
	/// </summary>
	private Ripfire _ripfire;

	public void Init (BladeConfiguration configuration, int id, int cost) {
		// Enable undoes a Disable left from an earlier Init of this same tile.
		GetComponent<SnappyButton>().Init();
		Enable();
		alternateSkinLabel.SetActive(false);
		arenaIcon.gameObject.SetActive(false);
		bladeHolder.SetActive(true);

		bladeConfiguration = configuration;
		arenaDesc = null;
		// Emptying the holder first makes the top, middle and bottom parts its children 0, 1 and
		// 2, which the three flips below rely on.
		ClearHolder();
		mainPart = BladeManager.Instance.GetBladeTopObj(configuration.GetTopPartId()).GetComponent<BladeLayer>();
		mainPart.SetVariant(configuration.GetTopPartId().VariantId);
		middlePart = BladeManager.Instance.GetBladeMiddleObj(configuration.GetMiddlePartId()).GetComponent<BladeDisk>();
		middlePart.SetVariant(configuration.GetMiddlePartId().VariantId);
		bottomPart = BladeManager.Instance.GetBladeBottomObj(configuration.GetBottomPartId()).GetComponent<BladeDriver>();
		bottomPart.SetVariant(configuration.GetBottomPartId().VariantId);

		price = cost;
		priceText.text = price.ToString("#,##0");
		productText.text = mainPart.PartName.ToUpper();
		/** Assemble the blade */

		Vector3 mainPos = Vector3.zero;
		Vector3 middlePos = Vector3.zero;
		Vector3 bottomPos = Vector3.zero;

		// The three positions come back through the ref arguments and are applied once each part
		// sits in the holder.
		ModelComponent.GetPositions(mainPart.transform, middlePart.transform, bottomPart.transform,
			ref mainPos, ref middlePos, ref bottomPos);

		// Each part takes the tile's layer before reparenting, then gets unit scale so the
		// holder's 250 scale alone sizes the blade.
		Utility.SetLayer(mainPart.gameObject.transform, gameObject.layer);
		mainPart.transform.SetParent(bladeHolder.transform);
		mainPart.transform.localScale = Vector3.one;
		mainPart.transform.localPosition = mainPos;
		Utility.SetLayer(middlePart.gameObject.transform, gameObject.layer);
		middlePart.transform.SetParent(bladeHolder.transform);
		middlePart.transform.localScale = Vector3.one;
		middlePart.transform.localPosition = middlePos;
		Utility.SetLayer(bottomPart.gameObject.transform, gameObject.layer);
		bottomPart.transform.SetParent(bladeHolder.transform);
		bottomPart.transform.localScale = Vector3.one;
		bottomPart.transform.localPosition = bottomPos;

		bladeHolder.transform.localPosition = new Vector3(0f, -25f, -100f);
		bladeHolder.transform.localScale = new Vector3(250f, 250f, 250f);
		// Rotate adds to the current tilt each time Init runs; Open later resets the holder to -20
		// degrees about x.
		bladeHolder.transform.Rotate(Vector3.left * 20f);
		bladeHolder.transform.GetChild(0).transform.localEulerAngles = new Vector3(0f, 180f, 0f);
		bladeHolder.transform.GetChild(1).transform.localEulerAngles = new Vector3(0f, 180f, 0f);
		bladeHolder.transform.GetChild(2).transform.localEulerAngles = new Vector3(0f, 180f, 0f);

		if (_ripfire != null) {
			Destroy(_ripfire.gameObject);
		}
		if (bottomPart.RipFire) {
			_ripfire = Instantiate(Resources.Load<Ripfire>("VFX/RipfireSparksStore"));
			_ripfire.SetColor(((BladeDriver)bottomPart).RipfireColor);
			_ripfire.transform.SetParent(bladeHolder.transform, false);
			Utility.SetLayer(_ripfire.transform, gameObject.layer);
		}

		// The logo starts hidden and is shown if the top or bottom part has a switch-strike
		// ability or a BladePartSwitch component; the middle part is not checked.
		SSTLogo.SetActive(false);
		if (mainPart.SwitchStrikeAbility != Constants.SwitchAbility.NONE) {
			SSTLogo.SetActive(true);
		}
		if (bottomPart.SwitchStrikeAbility != Constants.SwitchAbility.NONE) {
			SSTLogo.SetActive(true);
		}
		if (mainPart.GetComponent<BladePartSwitch>() != null) {
			SSTLogo.SetActive(true);
		}
		if (bottomPart.GetComponent<BladePartSwitch>() != null) {
			SSTLogo.SetActive(true);
		}

		if (mainPart == null) {
			Debug.LogError("No BladePart found for: " + mainPart.GetBladePartId().ObjectName);
			return;
		}

		if (cost == 0) {
			Disable();
		}
	}

	/// <summary>
	/// Shows one part on its own with the alternate-skin label. A fresh object is fetched from
	/// BladeManager by the part's id and given the requested variant, so the passed bladePart only
	/// supplies id, type and name.
	/// </summary>
	public void Init (BladePart bladePart, int variant, int cost) {
		if (_ripfire != null) {
			Destroy(_ripfire.gameObject);
		}

		GetComponent<SnappyButton>().Init();
		Enable();
		alternateSkinLabel.SetActive(true);
		arenaIcon.gameObject.SetActive(false);
		bladeHolder.SetActive(true);

		price = cost;
		priceText.text = price.ToString("#,##0");
		productText.text = bladePart.PartName.ToUpper();
		arenaDesc = null;
		bladeConfiguration = null;
		ClearHolder();

		// Drivers sit at y -25, as the full blade does; layers and disks sit at 0.
		if (bladePart is BladeLayer) {
			mainPart = BladeManager.Instance.GetBladeTopObj(bladePart.GetBladePartId()).GetComponent<BladeLayer>();
			mainPart.SetVariant(variant);
			Utility.SetLayer(mainPart.gameObject.transform, gameObject.layer);
			mainPart.transform.SetParent(bladeHolder.transform);
			mainPart.transform.localScale = Vector3.one;
			mainPart.transform.localPosition = Vector3.zero;

			bladeHolder.transform.localPosition = new Vector3(0f, 0f, -100f);
		} else if (bladePart is BladeDisk) {
			mainPart = BladeManager.Instance.GetBladeMiddleObj(bladePart.GetBladePartId()).GetComponent<BladeDisk>();
			mainPart.SetVariant(variant);
			Utility.SetLayer(mainPart.gameObject.transform, gameObject.layer);
			mainPart.transform.SetParent(bladeHolder.transform);
			mainPart.transform.localScale = Vector3.one;
			mainPart.transform.localPosition = Vector3.zero;

			bladeHolder.transform.localPosition = new Vector3(0f, 0f, -100f);
		} else if (bladePart is BladeDriver) {
			mainPart = BladeManager.Instance.GetBladeBottomObj(bladePart.GetBladePartId()).GetComponent<BladeDriver>();
			mainPart.SetVariant(variant);
			Utility.SetLayer(mainPart.gameObject.transform, gameObject.layer);
			mainPart.transform.SetParent(bladeHolder.transform);
			mainPart.transform.localScale = Vector3.one;
			mainPart.transform.localPosition = Vector3.zero;

			bladeHolder.transform.localPosition = new Vector3(0f, -25f, -100f);
		}

		bladeHolder.transform.localScale = new Vector3(250f, 250f, 250f);
		bladeHolder.transform.GetChild(0).transform.localEulerAngles = new Vector3(0f, 180f, 0f);

		if (mainPart == null) {
			Debug.LogError("No BladePart found for: " + bladePart.GetBladePartId().ObjectName);
			return;
		}

		if (cost == 0) {
			Disable();
		}

		CenterPart();
	}

	public void Init (ArenaDesc arena, int arenaId, int cost) {
		GetComponent<SnappyButton>().Init();
		Enable();
		alternateSkinLabel.SetActive(false);
		arenaIcon.gameObject.SetActive(true);
		// Arena tiles hide the blade holder and show a thumbnail loaded from Resources by the
		// arena's Thumbnail name.
		bladeHolder.SetActive(false);

		price = cost;
		priceText.text = price.ToString("#,##0");
		productText.text = arena.ArenaName.ToUpper();
		arenaIcon.sprite = Resources.Load<Sprite>("UI/ArenaIcons/Thumbs/" + arena.Thumbnail);
		arenaDesc = arena;

		if (cost == 0) {
			Disable();
		}
	}

	public void Close () {
		gameObject.SetActive(false);
		_open = false;
		bladeHolder.SetActive(false);
		GetComponent<CanvasGroup>().alpha = 0f;
		if (scaleTween != null) {
			scaleTween = null;
		}
	}

	public void Open (float delay) {
		bladeHolder.SetActive(false);
		gameObject.SetActive(true);
		if (!_disabled) {
			grayBottom.SetActive(false);
			blueBottom.SetActive(true);
		} else {
			grayBottom.SetActive(true);
			blueBottom.SetActive(false);
		}
		GetComponent<CanvasGroup>().alpha = 0f;
		// The tween runs 0.8 to 1 over 0.35 seconds after delay; its start value is applied now so
		// the tile waits at 0.8 scale.
		scaleTween = new BasicTween(0.8f, 1f, 0.35f, Ease.ExpoEaseOut, delay);
		float scale = scaleTween.value;
		gameObject.transform.localScale = new Vector3(scale, scale, 1f);
		// Resets the tilt and drops any spin Update added before the tile was last shown.
		bladeHolder.transform.localEulerAngles = new Vector3(-20f, 0f, 0f);
		scaleTween.AddEventListener("complete", OnOpen);
	}

	public void OnClick () {
		// Disabled tiles ignore clicks. The holder object itself is handed to StoreModel, and Mode
		// is written only after the four values are set.
		if (_disabled) {
			return;
		}
		StoreModel.Instance.confirmBlade = bladeHolder;
		StoreModel.Instance.price = price;
		StoreModel.Instance.arenaDesc = arenaDesc;
		StoreModel.Instance.bladeConfiguration = bladeConfiguration;
		StoreModel.Instance.Mode = "confirmation";
	}

	/// <summary>
	/// Undoes Disable, so a tile initialised again with a cost is for sale.
	/// </summary>
	private void Enable () {
		_disabled = false;
		GetComponent<SnappyButton>().Enable();
		priceIcon.gameObject.SetActive(true);
	}

	public void Disable () {
		_disabled = true;
		// The price text is replaced by the translated store_purchased token and the strip turns
		// gray; Enable does not restore the text, so each Init rewrites the price.
		GetComponent<SnappyButton>().Disable(false);
		priceIcon.gameObject.SetActive(false);
		priceText.text = Translator.Instance.Token("store_purchased");
		grayBottom.SetActive(true);
		blueBottom.SetActive(false);
	}

	/// <summary>
	/// Takes out the parts an earlier Init put in the holder, so its first children are the new ones.
	/// </summary>
	private void ClearHolder () {
		// SetParent(null) matters because Destroy only takes effect at the end of the frame;
		// detaching drops childCount at once, so the loop ends and parts added next start at index
		// 0.
		while (bladeHolder.transform.childCount > 0) {
			Transform part = bladeHolder.transform.GetChild(0);
			part.SetParent(null);
			Destroy(part.gameObject);
		}
	}

	private void CenterPart () {
		float top = mainPart.TopBound;
		float bottom = mainPart.BottomBound;
		float height = top - bottom;
		// Puts the part's vertical centre 0.1 above the holder origin, since y = -(top + bottom)/2
		// + 0.1; e.g. top 0.6 and bottom -0.2 give y -0.1, moving the midpoint from 0.2 to 0.1.
		bladeHolder.transform.GetChild(0).transform.localPosition = new Vector3(0f, -top + (height / 2f) + 0.1f, 0f);
	}

	private void Update () {
		if (!_open && scaleTween != null) {
			// HasStarted turns true once the Open delay has passed; from then the holder and tile
			// are shown each frame until OnOpen sets _open.
			if (scaleTween.HasStarted) {
				bladeHolder.SetActive(true);
				GetComponent<CanvasGroup>().alpha = 1f;
			}
			float scale = scaleTween.Update();
			gameObject.transform.localScale = new Vector3(scale, scale, 1f);
		}

		// The backing is kept 20 wider than the alternate-skin text, e.g. 180 wide text gives a
		// 200 wide backing.
		altSkinTextBacking.sizeDelta = new Vector2(altSkinTextRect.rect.width + 20f, altSkinTextBacking.rect.height);

		if (mainPart != null && !_disabled) {
			// Vector3.down times -1 turns the holder at +10 degrees per second about y;
			// counter-spin layers reverse it, and disabled tiles stay still.
			float spinDirection = -1f;
			if (mainPart is BladeLayer && ((BladeLayer)mainPart).CounterSpin) {
				spinDirection = 1f;
			}
			bladeHolder.transform.Rotate(Vector3.down * Time.deltaTime * 10f * spinDirection);
		}
	}

	public void Kill () {
		if (scaleTween != null) {
			// The listener is removed so the tween no longer holds an OnOpen callback for the
			// destroyed tile.
			scaleTween.RemoveEventListener("complete", OnOpen);
		}
		UnityEngine.Object.Destroy(gameObject);
	}

	private void OnOpen () {
		scaleTween.RemoveEventListener("complete", OnOpen);
		_open = true;
	}

	public float Width {
		get {
			return panelRect.sizeDelta.x;
		}
	}

	public float Height {
		get {
			return panelRect.sizeDelta.y;
		}
	}
}

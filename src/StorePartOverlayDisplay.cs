/*
 * Presents one blade part in a store overlay. Init takes over a supplied part object, parents it
 * under the product container, scales, flips and tilts it, and fills the name text and the variant
 * swatch. Open and Close only toggle visibility and the isOpen flag. Purchase starts a spin tween
 * and a grow tween, which Update advances each frame. Update also recentres the swatch-and-name
 * row and slowly turns the part, so Init must have run before the object is active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class StorePartOverlayDisplay : MonoBehaviour {

	[HideInInspector] public GameObject product;
	[HideInInspector] public bool isOpen;

	[SerializeField] private GameObject productContainer;
	[SerializeField] private Text partNameText;
	[SerializeField] private Text partDescriptionText;
	[SerializeField] private GameObject colorVariantContainer;
	[SerializeField] private Image colorVariantImage;
	[SerializeField] private RectTransform colorVariantRect;
	[SerializeField] private GameObject glowContainer;

	/// <summary>
	/// Degrees per second about the part's local y axis; rotationMultiplier flips its sign for
	/// counter-spinning layers.
	/// </summary>
	private float rotationSpeed = 10f;
	private float rotationMultiplier = 1f;
	private BasicTween purchaseRotationTween;
	private BasicTween purchaseScaleTween;

	private BladePart bladePart;

	public void Init (BladePart bladePart, GameObject part) {
		this.bladePart = bladePart;
		product = part;
		// Clearing runs before the new part is parented, so the foreach cannot reach and destroy
		// the part being added.
		ClearPartContainer();

		partNameText.text = bladePart.PartName.ToUpper();
		Color variantColor = bladePart.GetSwatchColor(bladePart.GetCurrentVariant());
		// Alpha is forced to 1 so the swatch is opaque whatever alpha the variant's swatch colour
		// carries.
		variantColor.a = 1f;
		colorVariantImage.color = variantColor;

		part.transform.SetParent(productContainer.transform);
		part.transform.localScale = new Vector3(900f, 900f, 900f);
		part.transform.GetChild(0).transform.localEulerAngles = new Vector3(0f, 180f, 0f);

		// Reset here so a -1 left by an earlier counter-spin layer does not carry over to a disk
		// or driver shown next.
		rotationMultiplier = 1f;

		if (bladePart is BladeLayer) {
			part.transform.localPosition = new Vector3(0f, -70f, -175f);
			// Counterspin parts are placed by first rotating them to 
			// 180 degrees, then placing them. They end up backwards,
			// but we compensate with this multiplier.
			if (((BladeLayer)bladePart).CounterSpin) {
				rotationMultiplier = -1f;
			} else {
				rotationMultiplier = 1f;
			}
		}
		if (bladePart is BladeDisk) {
			part.transform.localPosition = new Vector3(0f, -70f, -175f);
		}
		if (bladePart is BladeDriver) {
			part.transform.localPosition = new Vector3(0f, -150f, -175f);
		}
		// The part is set to -20 degrees about x, then Rotate adds another -5 about the same axis,
		// ending at -25.
		part.transform.localEulerAngles = new Vector3(-20f, 0f, 0f);
		part.transform.Rotate(Vector3.left * 5f);
		Utility.SetLayer(part.transform, gameObject.layer);
		part.SetActive(true);
	}

	public void Open () {
		gameObject.SetActive(true);
		productContainer.SetActive(true);
		isOpen = true;
	}

	public void Close () {
		gameObject.SetActive(false);
		purchaseRotationTween = null;
		purchaseScaleTween = null;
		isOpen = false;
	}

	public void Purchase () {
		// Spin the part
		purchaseRotationTween = new BasicTween(0f, 720f, 0.75f, Ease.ExpoEaseOut);
		// The tween's start value is applied at once, so the part shows 0 degrees of spin before
		// the first Update advances it.
		product.transform.localEulerAngles = new Vector3(product.transform.localEulerAngles.x, purchaseRotationTween.value, 0f);
		// Grow the part
		purchaseScaleTween = new BasicTween(0.3f, 1f, 0.5f, Ease.ExpoEaseOut);
		// The container and glow start at 0.3 scale and the scale tween brings them to full size
		// over half a second.
		productContainer.transform.localScale = new Vector3(purchaseScaleTween.value, purchaseScaleTween.value, 1f);
		glowContainer.transform.localScale = new Vector3(purchaseScaleTween.value, purchaseScaleTween.value, 1f);
	}

	public void Update () {
		/** Dynamic text placement */
		float variantSpriteLength = colorVariantRect.sizeDelta.x;
		float partNameLength = partNameText.GetComponent<RectTransform>().sizeDelta.x;
		float margin = 15f;
		float contentLength = variantSpriteLength + margin + partNameLength;

		// Worked example: a 40 wide swatch and a 200 wide name give 255 of content, so the swatch
		// goes to -127.5 and the name to -72.5, centring the pair.
		float variantSpritePosition = -contentLength / 2f;
		float partNamePosition = variantSpritePosition + variantSpriteLength + margin;

		colorVariantContainer.transform.localPosition = new Vector3(variantSpritePosition, colorVariantContainer.transform.localPosition.y);
		partNameText.gameObject.transform.localPosition = new Vector3(partNamePosition, partNameText.gameObject.transform.localPosition.y, 0f);

		// Only the rotation tween is checked; Purchase sets both tweens together and Close clears
		// both, so the scale tween is non-null here too.
		if (purchaseRotationTween != null) {
			float rotation = purchaseRotationTween.Update();
			product.transform.localEulerAngles = new Vector3(product.transform.localEulerAngles.x, rotation, 0f);
			float scale = purchaseScaleTween.Update();
			productContainer.transform.localScale = new Vector3(scale, scale, 1f);
			glowContainer.transform.localScale = new Vector3(scale, scale, 1f);
		}

		bladePart.transform.Rotate(0f, rotationSpeed * Time.deltaTime * rotationMultiplier, 0f);
	}

	private void ClearPartContainer () {
		foreach (Transform someChild in productContainer.transform) {
			UnityEngine.Object.Destroy(someChild.gameObject);
		}
	}
}

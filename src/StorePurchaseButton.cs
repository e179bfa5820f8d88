/*
 * Shows a price with its icon, centring the icon-and-price row every frame from their current
 * widths with a 15 unit gap.
 */
using UnityEngine;
using UnityEngine.UI;

public class StorePurchaseButton : MonoBehaviour {
	
	public GameObject icon;
	public RectTransform iconRect;
	public Text priceText;

	public void SetPrice (int price) {
		// Thousands are grouped, e.g. 2500 shows as 2,500 in a culture that groups with commas.
		priceText.text = price.ToString("#,##0");
	}

	private void Update () {
		// Dynamic text placement
		float iconLength = iconRect.sizeDelta.x;
		float priceLength = priceText.GetComponent<RectTransform>().sizeDelta.x;
		float margin = 15f;
		float contentLength = iconLength + margin + priceLength;
		
		float iconPosition = -contentLength / 2f;
		float priceTextPosition = iconPosition + iconLength + margin;
		
		icon.transform.localPosition = new Vector3(iconPosition, icon.transform.localPosition.y);
		priceText.gameObject.transform.localPosition = new Vector3(priceTextPosition, priceText.gameObject.transform.localPosition.y, 0f);
	}
}

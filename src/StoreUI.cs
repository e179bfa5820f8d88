/*
 * Shows the coin balance beside an icon. Init sets it silently, while assigning Coins hides the
 * text, rewrites it and plays the scale and fade animations. Update keeps the icon-and-amount row
 * centred with a 10 unit gap.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreUI : MonoBehaviour {

	[SerializeField] private GameObject icon;
	[SerializeField] private GameObject currency;
	[SerializeField] private Text currencyText;

	/// <summary>
	/// Stays -1 until Init or Coins sets a value.
	/// </summary>
	private int _coins = -1;

	public void Init (int initCoins) {
		_coins = initCoins;
		currencyText.text = initCoins.ToString("#,##0");
	}

	private void Update () {
		// Dynamic text placement
		RectTransform iconRect = icon.GetComponent<RectTransform>();
		RectTransform currencyRect = currency.GetComponent<RectTransform>();
		float iconLength = iconRect.sizeDelta.x;
		float margin = 10f;
		float currencyTextLength = currencyRect.sizeDelta.x;
		float contentLength = iconLength + margin + currencyTextLength;
		
		float iconPosition = -contentLength / 2f;
		float textPosition = iconPosition + iconLength + margin;
		
		icon.transform.localPosition = new Vector3(iconPosition, icon.transform.localPosition.y, 0f);
		currency.transform.localPosition = new Vector3(textPosition, currency.transform.localPosition.y, 0f);
	}

	public int Coins {
		get {
			return _coins;
		}
		set {
			// The text is hidden before AnimateChange plays the icon and amount animations.
			currency.GetComponent<CanvasGroup>().alpha = 0f;
			currencyText.text = value.ToString("#,##0");
			AnimateChange();
			_coins = value;
		}
	}

	public void AnimateChange () {
		icon.GetComponent<AnimateScale>().Play(null);
		currency.GetComponent<AnimateScale>().Play(null);
		currency.GetComponent<AnimateAlpha>().Play(null);
	}
}

/*
 * Each frame, centres an icon and a label side by side and sizes the backing, outline and mask to
 * fit. For example, with icon 40 and text 100 the row is 150 wide, the icon sits at −75 and the
 * label at −25; the backing is 214 wide, and the outline and mask are that width minus their
 * buffers.
 */
using UnityEngine;

public class ResizeablePatternButton : MonoBehaviour
{
	[SerializeField] private GameObject label;
	[SerializeField] private GameObject icon;
	[SerializeField] private GameObject sheen;
	[SerializeField] private RectTransform outlineRect;
	[SerializeField] private RectTransform backingRect;
	[SerializeField] private RectTransform maskRect;
	[SerializeField] private GameObject maskGraphic;
	public float maskBuffer = 0;
	public float outlineBuffer = 0;

	private void Update()
	{
		float iconSize = icon.GetComponent<RectTransform> ().sizeDelta.x;
		float textWidth = label.GetComponent<RectTransform> ().sizeDelta.x;
		float iconBufferSize = 10;
		float elementSize = iconSize + textWidth + iconBufferSize;

		icon.transform.localPosition = new Vector3 (-elementSize / 2, 0, 0);
		label.transform.localPosition = new Vector3 (icon.transform.localPosition.x + iconSize + iconBufferSize, 0, 0);

		// Extra width beyond the row, giving 32 on each side.
		float textBufferSize = 64;

		backingRect.sizeDelta = new Vector2 (elementSize + textBufferSize, backingRect.sizeDelta.y);
		outlineRect.sizeDelta = new Vector2 (backingRect.sizeDelta.x - outlineBuffer, outlineRect.sizeDelta.y);

		maskRect.sizeDelta = new Vector2 (backingRect.sizeDelta.x-maskBuffer, maskRect.sizeDelta.y);
	}
}

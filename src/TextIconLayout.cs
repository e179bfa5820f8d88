/*
 * Centres an icon and text in a row, also in the editor, and sizes an optional backing to the row
 * plus bleed on each side. For example, with icon 20, spacing 10 and text 70 the total is 100: the
 * icon centre is at −40, the text centre at 15, and the backing is 120 wide.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TextIconLayout : MonoBehaviour
{
	public RectTransform textRect;
	public RectTransform iconRect;
	public RectTransform backingRect;
	public float spacing = 10;
	public float backingBleed = 10;

	private float _width = 0;

	public void Update()
	{
		float iconWidth = iconRect.rect.width;
		float textWidth = textRect.rect.width;

		float totalWidth = iconWidth + spacing + textWidth;

		float iconPosition = -totalWidth / 2 + iconWidth / 2;
		float textPosition = iconPosition + iconWidth / 2 + spacing +  textWidth / 2;

		// Skips the layout while the total width is unchanged, so only a width change repositions
		// anything.
		if (_width == totalWidth)
			return;

		iconRect.transform.localPosition = new Vector3 (iconPosition, iconRect.transform.localPosition.y, 0);
		textRect.transform.localPosition = new Vector3 (textPosition, textRect.transform.localPosition.y, 0);

		if (backingRect != null)
		{
			backingRect.sizeDelta = new Vector2(totalWidth + (backingBleed * 2), backingRect.rect.height);
		}

		_width = totalWidth;
	}
}

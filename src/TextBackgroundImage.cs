/*
 * Each frame, widens the image to the text width plus buffer and keeps its height.
 */
using UnityEngine;

public class TextBackgroundImage : MonoBehaviour
{
	public RectTransform textRect;
	public RectTransform imageRect;
	public float buffer = 10;

	void Update()
	{
		imageRect.sizeDelta = new Vector2 (textRect.rect.width + buffer, imageRect.rect.height);
	}
}

/*
 * Scrolls a tiled RawImage texture by moving its UV rect at a set speed each frame.
 */
using UnityEngine;

[RequireComponent(typeof(UnityEngine.UI.RawImage))]
public class TilingScroller : MonoBehaviour
{
	[SerializeField] private Vector2 _scrollSpeed;

	private UnityEngine.UI.RawImage _rawImage;
	private RectTransform _rectTransform;
	private Vector2 _currentOffset = new Vector2();

	private void Awake ()
	{
		_rawImage = GetComponent<UnityEngine.UI.RawImage>();
		_rectTransform = GetComponent<RectTransform>();
	}

	private void Update ()
	{
		// A 512 wide rect over a 256 wide texture gives UV width 4, so a wrapping texture repeats
		// four times, each copy at half its pixel size.
		float tileWidth = (_rectTransform.rect.width / _rawImage.texture.width) * 2f;
		float tileHeight = (_rectTransform.rect.height / _rawImage.texture.height) * 2f;

		_currentOffset += _scrollSpeed * Time.deltaTime;
		_rawImage.uvRect = new Rect(_currentOffset, new Vector2(tileWidth, tileHeight));
	}
}

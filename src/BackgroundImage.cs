/*
 * Fills its RectTransform with a hidden RawImage child and crops the texture's UV rect so the
 * texture covers the whole rect, centered and without stretching. It runs in edit mode too; Update
 * copies texture and color to the RawImage and recomputes the crop every frame, so changes in the
 * inspector show at once.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(RectTransform))]
public class BackgroundImage : MonoBehaviour {
    public Texture texture;
    public Vector2 nativeSize = new Vector2();
    public Color color = Color.white;

    private RawImage rawImage;
    private RectTransform rectTransform;

    private void OnEnable() {
        // The child's anchors span all four edges with zero offset and size so it matches this
        // rect exactly.
        rawImage = gameObject.FindOrAddHidden<RawImage>("RawImage");
        rawImage.rectTransform.anchorMin = new Vector2(0, 0);
        rawImage.rectTransform.anchorMax = new Vector2(1, 1);
        rawImage.rectTransform.anchoredPosition = new Vector2(0, 0);
        rawImage.rectTransform.sizeDelta = new Vector2(0, 0);

        rectTransform = GetComponent<RectTransform>();
        Resize();
    }

    private void Update() {
        rawImage.texture = texture;
        rawImage.color = color;
        Resize();
    }

    // Use this for initialization
    void Start () {
        rawImage = gameObject.FindHidden<RawImage>("RawImage");
		rectTransform = GetComponent<RectTransform>();
        Resize();
    }

    private void Resize()
    {
		if(texture != null) {
			// A zero nativeSize component falls back to the texture's own pixel size.
			float textureWidth = (nativeSize.x == 0) ? (float)texture.width : nativeSize.x;
			float textureHeight = (nativeSize.y == 0) ? (float)texture.height : nativeSize.y;
			float imageAspectRatio = textureWidth / textureHeight;
			float ratio = rectTransform.rect.width / rectTransform.rect.height;
	        // Example: a 2:1 image in a 1:1 rect gives ratioDiff (2 - 1) / 2 = 0.5, so the UV rect
	        // keeps the middle half of the width, from 0.25 to 0.75.
	        if (imageAspectRatio > ratio)
	        {
				float ratioDiff = (imageAspectRatio - ratio) / imageAspectRatio;
	            rawImage.uvRect = new Rect(ratioDiff / 2f, 0f, 1f - ratioDiff, 1f);
	        }
	        else
	        {
				// When the image is taller than the rect, the same centered crop is applied
				// vertically.
				float ratioDiff = (ratio - imageAspectRatio) / ratio;
	            rawImage.uvRect = new Rect(0f, ratioDiff / 2f, 1f, 1f - ratioDiff);
	        }
		}
    }
}

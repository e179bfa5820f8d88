using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An image (Image or RawImage) of a SnappyButton2 that switches to the tint colour while the
/// button is pressed or disabled, and back to its own colour otherwise.
/// </summary>
public class SnappyButtonImage
{
    private Graphic mGraphic;
    private Color mInitialColor;
    private Color mTintColor;

    public SnappyButtonImage(Graphic graphic, Color initialColor, Color tintColor)
    {
        mGraphic = graphic;
        mInitialColor = initialColor;
        mTintColor = tintColor;
    }

    public void Tint(bool tint)
    {
        mGraphic.color = tint ? mTintColor : mInitialColor;
    }
}

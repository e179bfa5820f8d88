using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A flip-book animation drawn by this object's Image. `color` tints every frame.
/// </summary>
public class SpriteSheet : MonoBehaviour
{
    [SerializeField]
    private Image image;

    private Color mColor = Color.white;

    public Color color
    {
        get { return mColor; }
        set
        {
            mColor = value;
            image.color = value;
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A flip-book animation drawn by this object's Image. `color` tints every frame.
/// </summary>
public class SpriteSheet : MonoBehaviour
{
    [SerializeField]
    private Image image;

    public Color color
    {
        set
        {
            image.color = value;
        }
    }
}

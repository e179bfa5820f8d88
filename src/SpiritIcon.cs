using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A blade's spirit thumbnail. Setting iconName loads UI/SpiritThumbs/&lt;name&gt;; a missing
/// thumbnail leaves the image empty.
/// </summary>
public class SpiritIcon : MonoBehaviour
{
    public Image icon;

    public string iconName
    {
        set
        {
            var image = Resources.Load<Image>("UI/SpiritThumbs/" + value);
            icon.sprite = image == null ? null : image.sprite;
        }
    }
}

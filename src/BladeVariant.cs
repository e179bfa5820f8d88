using UnityEngine;

/// <summary>
/// One colour variant of a blade part, a component beside the part's BladePart.
/// </summary>
public class BladeVariant : MonoBehaviour
{
    public int Id;
    public Color SwatchColor = Color.white;
}

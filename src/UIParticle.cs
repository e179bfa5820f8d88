using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One particle of a UIEmitter: a RawImage that moves at `acceleration` (units a second) for
/// `lifetime` seconds. `startTime` is the share of its life (0..1) spent fading in.
/// </summary>
public class UIParticle
{
    public RawImage rawImage;
    public RectTransform rectTransform;
    public Vector2 acceleration;
    public float lifetime = 1f;
    public float startTime = 0.25f;
    public float age;
}

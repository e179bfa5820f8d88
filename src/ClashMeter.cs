using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One side's bar in the lock-up clash: its fill and its blade's colour.
/// </summary>
public class ClashMeter : MonoBehaviour
{
    public Image fill;

    public void SetFill(float amount)
    {
        fill.fillAmount = amount;
    }

    public void SetColor(Color color)
    {
        fill.color = color;
    }
}

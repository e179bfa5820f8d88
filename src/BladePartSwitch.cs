using UnityEngine;

/// <summary>
/// One switchable option of a blade part, a component beside the part's BladePart. Its stats are
/// added to the part's when the option is selected.
/// </summary>
public class BladePartSwitch : MonoBehaviour
{
    public enum SwitchType
    {
        AddAttack,
        AddDefense,
        AddStamina,
        SpinLeft,
        SpinRight
    }

    public SwitchType Type;

    public int Attack;
    public int Defense;
    public int Stamina;
    public int Weight;
    public int Agility;
    public int Burst;
}

using UnityEngine;

/// <summary>
/// One complete blade as sold or scanned: a layer, disk and driver, each in a set variant, with the
/// configuration's id and its unlock and store settings. A data asset loaded from
/// Resources/BladeParts/Configurations.
/// </summary>
public class BladeConfiguration : MonoBehaviour
{
    public int Id;
    public bool IsEnabled = true;
    /// <summary>
    /// Owned by every player from the start.
    /// </summary>
    public bool Unlocked;
    public bool IsPurchasable;
    public bool TimeLocked;
    /// <summary>
    /// Price in thousands of coins.
    /// </summary>
    public int UnlockCost;
    public bool IsRC;
    public string ProjectNumItemName;
    /// <summary>
    /// NONE lets the stats decide the blade's type.
    /// </summary>
    public Ability.AbilityType OverrideBladeType;

    public BladeLayer Layer;
    public BladeDisk Disk;
    public BladeDriver Driver;

    public int TopVariant;
    public int MiddleVariant;
    public int BottomVariant;

    public BladePartId GetTopPartId()
    {
        return new BladePartId(Layer.name, TopVariant, BladeManager.BladePartType.TOP);
    }

    public BladePartId GetMiddlePartId()
    {
        return new BladePartId(Disk.name, MiddleVariant, BladeManager.BladePartType.MIDDLE);
    }

    public BladePartId GetBottomPartId()
    {
        return new BladePartId(Driver.name, BottomVariant, BladeManager.BladePartType.BOTTOM);
    }
}

using UnityEngine;

/// <summary>
/// The data component on every blade part asset (layer, disk or driver): its names, base stats,
/// flags, size bounds, and its colour variants (the BladeVariant components beside it). A live
/// copy also carries the level it fights at and the variant it shows.
/// </summary>
public class BladePart : MonoBehaviour
{
    public string PartName;
    /// <summary>
    /// A second display name, or null when the part has none.
    /// </summary>
    public string AliasName;

    public int Attack;
    public int Defense;
    public int Stamina;
    public int Weight;
    public int Agility;
    public int Burst;

    public int Level;

    public bool IsEnabled = true;
    public bool RipFire;
    public bool TimeLocked;
    public bool ContestPart;
    public bool RC;
    public bool IsPlaceholder;

    /// <summary>
    /// The part's top and bottom in its own space, used to stack the three parts.
    /// </summary>
    public float TopBound;
    public float BottomBound;

    /// <summary>
    /// The yaw, in degrees, at which the model faces front.
    /// </summary>
    public float GeoRotation;

    public SSTPartAbility.SST_Ability SwitchStrikeAbility;

    private int mCurrentVariant;
    private BladePart mCopiedFrom;

    public int CurrentVariant
    {
        get { return mCurrentVariant; }
    }

    public int GetCurrentVariant()
    {
        return mCurrentVariant;
    }

    /// <summary>
    /// Starts the part on its first variant, or on the variant of the part it was copied from.
    /// </summary>
    public void Initialize()
    {
        if (mCopiedFrom != null)
        {
            mCurrentVariant = mCopiedFrom.GetCurrentVariant();
            return;
        }

        BladeVariant[] variants = GetVariants();
        mCurrentVariant = (variants.Length > 0) ? variants[0].Id : 0;
    }

    public void SetVariant(int variantId)
    {
        mCurrentVariant = variantId;
    }

    /// <summary>
    /// Marks this part as a copy of another, so Initialize takes the original's state.
    /// </summary>
    public void SetWasCoppied(BladePart original)
    {
        mCopiedFrom = original;
    }

    public BladeVariant[] GetVariants()
    {
        return GetComponents<BladeVariant>();
    }

    public Color GetSwatchColor()
    {
        return GetSwatchColor(mCurrentVariant);
    }

    /// <summary>
    /// The swatch colour of the variant with this id, or white when the part has no such variant.
    /// </summary>
    public Color GetSwatchColor(int variantId)
    {
        BladeVariant[] variants = GetVariants();
        for (int i = 0; i < variants.Length; ++i)
        {
            if (variants[i].Id == variantId)
            {
                return variants[i].SwatchColor;
            }
        }

        return Color.white;
    }

    /// <summary>
    /// The id of this part in its current variant. The object name is the part's game object name.
    /// </summary>
    public BladePartId GetBladePartId()
    {
        return new BladePartId(name, mCurrentVariant, GetPartType());
    }

    protected virtual BladeManager.BladePartType GetPartType()
    {
        return BladeManager.BladePartType.WHOLE;
    }
}

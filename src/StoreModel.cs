using UnityEngine;

/// <summary>
/// Shared state of the store screen: the mode ("overview" or "confirmation") and the product the
/// player picked. StoreDialog listens for "change", raised on every Mode assignment, and for
/// "purchaseMade", raised by Purchase once the player confirms a product the coins cover.
/// </summary>
public class StoreModel : EventDispatcher
{
    private static StoreModel s_Instance;

    public GameObject confirmBlade;
    public int price;
    public ArenaDesc arenaDesc;
    public BladeConfiguration bladeConfiguration;
    public BladePart purchasedPart;

    private string mMode = "overview";

    public StoreModel()
    {
    }

    public static StoreModel Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new StoreModel();
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// Every assignment raises "change", even when the value is unchanged, because StoreDialog.Enter
    /// sets "overview" on each visit to open the freshly built tiles.
    /// </summary>
    public string Mode
    {
        get { return mMode; }
        set
        {
            mMode = value;
            DispatchEvent("change");
        }
    }

    /// <summary>
    /// The store is paid in game coins: the picked product is affordable when the saved coins
    /// cover its price.
    /// </summary>
    public bool CanAfford()
    {
        return PlayerSaveDataManager.Instance.GetNumPoints() >= price;
    }

    /// <summary>
    /// Records which part was bought (the tile's main part, the holder's first child; none for an
    /// arena tile) and raises "purchaseMade", on which StoreDialog takes the coins and unlocks the
    /// product. Does nothing when the coins do not cover the price.
    /// </summary>
    public bool Purchase()
    {
        if (!CanAfford())
        {
            return false;
        }

        purchasedPart = null;
        if (confirmBlade != null && confirmBlade.transform.childCount > 0)
        {
            purchasedPart = confirmBlade.transform.GetChild(0).GetComponent<BladePart>();
        }

        DispatchEvent("purchaseMade");
        return true;
    }
}

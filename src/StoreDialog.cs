/*
 * Builds and runs the in-game store. On entry it loads the saved store list and regenerates it
 * when it is empty, when the seven-day sale has run out, or after a sold-out visit, then lays out
 * one product panel per item. CreateNewStoreList gathers locked part variants, locked blade
 * configurations and locked arenas and picks up to eight of them. GetStoreItems then uses that
 * pass to decide whether the store is sold out and to start the timer. Purchase and mode events
 * come from the shared StoreModel through listeners added in Enter and removed in Exit. Purchases
 * unlock content, deduct points and save, and slots changed by a purchase get their thumbnails
 * refreshed on exit.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class StoreDialog : DialogController {
    /// <summary>
    /// Length of one sale in seconds: 7 × 24 × 60 × 60 = 604800. A list started 6 days 23 hours ago
    /// (601200 s) is kept, and at 604800 s or more it is rebuilt.
    /// </summary>
    public const int kStoreSaleDuration = 7 * 24 * 60 * 60; //7 Days

    [SerializeField] private StoreConfirmation confirmationOverlay = null;
    [SerializeField] private GameObject productPanelPrefab = null;
    [SerializeField] private GameObject productContainer = null;
    [SerializeField] private StoreTimerController timer = null;
    [SerializeField] private StoreUI currencyPanel = null;
    [SerializeField] private GameObject soldOutText = null;
    [SerializeField] private GameObject storeDebugMenu = null;

    /// <summary>
    /// Panels currently shown, in grid order. CreateStoreProduct uses its count to place the next
    /// panel, so the list must exist before GetStoreItems runs.
    /// </summary>
    private List<StoreProductController> products;
    private List<BladePart> storeParts;
    private List<BladePart> lockedBladeParts;
    private List<PlayerSaveDataManager.BladeSlot> updatedSlots;

    /// <summary>
    /// Set by CreateNewStoreList when every remaining candidate fits in the list. GetStoreItems
    /// reads it after the list is built and copies it to the timer and to the saved sold-out flag.
    /// </summary>
    private bool soldOut = false;

    private StoreModel model;

    /// <summary>
    /// Listeners are added before the store is built, and Exit removes the same two. products is
    /// created before GetStoreItems because BuildStoreItems and CreateStoreProduct read its count.
    /// </summary>
    public override void Enter() {
       
        base.Enter();

        this.model = StoreModel.Instance;
        this.model.AddEventListener("purchaseMade", onPurchaseMade);
        this.model.AddEventListener("change", onModelChange);

        this.products = new List<StoreProductController>();

        this.GetStoreItems();
        currencyPanel.Init(PlayerSaveDataManager.Instance.GetNumPoints());

        // Resets any confirmation left in the shared model from a previous visit, since
        // ClosePressed and onModelChange both branch on this value.
        model.Mode = "overview";
        confirmationOverlay.Close();

        Entered();

        // The debug menu is hidden first and shown again only when Debug.isDebugBuild is true,
        // which Unity sets for development builds.
        storeDebugMenu.SetActive(false);
        if(UnityEngine.Debug.isDebugBuild) {
            storeDebugMenu.SetActive(true);
        }

        quickNavigation.MenuButtonEnabled = false;

        playerPanel.StoreButtonEnabled = false;

        CameraManager.Instance.SetUILighting(true);
    }

    //Debug
    public void AddCoins() {
        // Adds points and pushes the new total to both the store's currency panel and the player
        // panel so the two displays agree.
        PlayerSaveDataManager.Instance.AddPoints();
        currencyPanel.Coins = PlayerSaveDataManager.Instance.GetNumPoints(); 
        playerPanel.SetCoins(PlayerSaveDataManager.Instance.GetNumPoints());
    }
    public void AutoRefresh() {
        // Forces a new list even in the middle of a sale, then reruns the change handler so panels
        // or the overlay are shown according to the current mode.
        this.GetStoreItems(true);
        this.onModelChange();
    }
    //End Debug

    private void GetStoreItems(bool forceRefresh = false) {
        // Cleared first so a result from an earlier call does not carry over. Only
        // CreateNewStoreList sets it, so when no new list is built in this call the store counts
        // as not sold out.
        soldOut = false;

        System.DateTime currentTime = System.DateTime.Now;

        PlayerSaveDataManager.StoreList storeList = PlayerSaveDataManager.Instance.GetStoreItemList();

        // Rebuilds and restarts the sale. UpdateStoreTimer also clears the sold-out flag, so the
        // branch below then rebuilds again only if the new list came out empty.
        if(forceRefresh) {
            storeList.ClearList();

            CreateNewStoreList(storeList);
            UpdateStoreTimer(storeList, currentTime);
        }

        // After a sold-out visit the list is rebuilt on every entry, so purchases show up at once.
        // The sale starts again now and no reminder is scheduled.
        if(PlayerSaveDataManager.Instance.StoreSoldOut == true) {
            storeList.ClearList();
            CreateNewStoreList(storeList);
            storeList.TimeSaleStart = currentTime;
        } else {
            // Rebuild when nothing is listed or the sale has run 604800 seconds or more; otherwise
            // the saved items are shown unchanged.
            if(storeList.GetNumberItems() == 0 || (currentTime - storeList.TimeSaleStart).TotalSeconds >= kStoreSaleDuration) {
                storeList.ClearList();

                CreateNewStoreList(storeList);
                UpdateStoreTimer(storeList, currentTime);
            }
        }

        BuildStoreItems(storeList);
        // A label left from an earlier sold-out visit is hidden; below shows it again only for an
        // empty list.
        soldOutText.SetActive(false);
        // When sold out, the grid moves to its origin; otherwise it sits 100 units lower. The flag
        // is saved so that the next entry takes the rebuild branch above.
        if(soldOut == true) {
            if(storeList.GetNumberItems() == 0) {
                soldOutText.SetActive(false);
                soldOutText.SetActive(true);
            }
            
            productContainer.transform.localPosition = new Vector3(0, 0, 0);
            PlayerSaveDataManager.Instance.StoreSoldOut = true;

            PlayerSaveDataManager.Instance.SavePlayerData();
        } else  {
            productContainer.transform.localPosition = new Vector3(0, -100, 0);
        }

        // The timer gets a start time only while items are still for sale. When the store is sold
        // out, the timer is told so and is not initialised here.
        timer.SoldOut = soldOut;
        if(soldOut == false) {
            // This flag is still true only if the previous visit was sold out. That branch
            // restarted the sale now, so the timer counts from now.
            if(PlayerSaveDataManager.Instance.StoreSoldOut == true) {
                timer.Init(currentTime);
            } else {
                timer.Init(PlayerSaveDataManager.Instance.GetStoreItemList().TimeSaleStart);
            }
            // Cleared and saved so the next visit uses the normal seven-day check.
            PlayerSaveDataManager.Instance.StoreSoldOut = false;
            PlayerSaveDataManager.Instance.SavePlayerData();
        }
    }

    /// <summary>
    /// Restarts the sale at currentTime. If push notifications are on, it schedules a local
    /// reminder one sale length later: a sale begun now is reminded 604800 seconds on. It also
    /// clears the saved sold-out flag and saves, so the new start time is stored.
    /// </summary>
    private void UpdateStoreTimer(PlayerSaveDataManager.StoreList storeList, System.DateTime currentTime) {
        storeList.TimeSaleStart = currentTime;

        if(PlayerSaveDataManager.Instance.PushNotificationsEnabled) {
            System.DateTime reminderTime = currentTime + new System.TimeSpan(0, 0, kStoreSaleDuration);
            NotificationManager.Instance.SendLocalNotification(Translator.Instance.Token("notification_new_store_items"), reminderTime);
        }

        PlayerSaveDataManager.Instance.StoreSoldOut = false;
        PlayerSaveDataManager.Instance.SavePlayerData();
    }

    /// <summary>
    /// Destroys the panels from the previous build before creating new ones, so the grid restarts
    /// at row 0, column 0. Null entries in the item array are skipped, so panels are packed with no
    /// gaps.
    /// </summary>
    private void BuildStoreItems(PlayerSaveDataManager.StoreList storeList) {
        //Kill the old ones
        while(products.Count > 0) {
            products[0].Kill();
            products.Remove(products[0]);
        }

        products = new List<StoreProductController>();

        for(int i = 0; i < storeList.mItems.Length; i++) {
            if (storeList.mItems[i] != null) {
                CreateStoreProduct(storeList.mItems[i]);
            }
        }
    }

    /// <summary>
    /// Returns true if any blade configuration uses this part object with exactly this variant in
    /// the slot of the given type, and such variants are kept out of the loose-part pool. Only the
    /// matching slot is compared, so a TOP query never matches a configuration's middle or bottom
    /// part.
    /// </summary>
    private bool IsVariantIncludedInAnyConfiguration(int variantID, BladeManager.BladePartType partType, string partObjectName) {
        BladeConfiguration[] configurations = BladeManager.Instance.GetBladeConfigurations();

        for(int i = 0; i < configurations.Length; i++) {
            if(partType == BladeManager.BladePartType.TOP) {
                string configPartName = configurations[i].GetTopPartId().ObjectName;
                int configVariantID = configurations[i].TopVariant;

                if(partObjectName == configPartName && variantID == configVariantID) {
                    return true;
                }
            }

            if(partType == BladeManager.BladePartType.MIDDLE) {
                string configPartName = configurations[i].GetMiddlePartId().ObjectName;
                int configVariantID = configurations[i].MiddleVariant;

                if(partObjectName == configPartName && variantID == configVariantID) {
                    return true;
                }
            }

            if(partType == BladeManager.BladePartType.BOTTOM) {                
                string configPartName = configurations[i].GetBottomPartId().ObjectName;
                int configVariantID = configurations[i].BottomVariant;

                if(partObjectName == configPartName && variantID == configVariantID) {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Matches on part name and variant only, not on part type. It scans the whole list and returns
    /// whether any entry matched.
    /// </summary>
    private bool IsPartInList(List<PlayerSaveDataManager.StoreList.StoreItem> list, string partName, int variantID) {
        bool partInList = false;

        foreach(PlayerSaveDataManager.StoreList.StoreItem item in list) {
            if(item.mPartName == partName && item.mVariant == variantID) {
                partInList = true;
            }
        }

        return partInList;
    }

    /// <summary>
    /// Builds three candidate pools from the save data, decides sold-out, then fills the list with
    /// at most eight items. Only configurations that are purchasable and have an Id of 0 or above
    /// count. For an unlocked configuration, each locked variant of its top, disk and driver parts
    /// that no configuration uses becomes a loose part at 5500, 4500 or 2500. A locked
    /// configuration is offered whole when time-locking does not apply.
    /// </summary>
    private void CreateNewStoreList(PlayerSaveDataManager.StoreList storeList) {
        List<PlayerSaveDataManager.StoreList.StoreItem> lockedBladeParts = new List<PlayerSaveDataManager.StoreList.StoreItem>();
        List<PlayerSaveDataManager.StoreList.StoreItem> lockedBladeConfigurations = new List<PlayerSaveDataManager.StoreList.StoreItem>();
        List<PlayerSaveDataManager.StoreList.StoreItem> lockedArenas = new List<PlayerSaveDataManager.StoreList.StoreItem>();

        BladeConfiguration[] configurations = BladeManager.Instance.GetBladeConfigurations();

        for(int i = 0; i < configurations.Length; i++) {
            if(configurations[i].Id < 0 || !configurations[i].IsPurchasable) {
                continue;
            }

            if(PlayerSaveDataManager.Instance.IsConfigurationUnlocked(configurations[i].Id)) {
                BladePart part = configurations[i].Layer;
                BladeVariant[] variants = part.GetVariants();
                
                for(int j = 0; j < variants.Length; j++) {
                    if(!PlayerSaveDataManager.Instance.IsPartUnlocked(new BladePartId(part.name, variants[j].Id, BladeManager.BladePartType.TOP))) {
                        //if this variant isn't included in any blade configuration
                        if(!IsVariantIncludedInAnyConfiguration(variants[j].Id, BladeManager.BladePartType.TOP, part.GetBladePartId().ObjectName)) {
                            //if this variant isn't already in the lockedBladeParts
                            if(!IsPartInList(lockedBladeParts, part.name, variants[j].Id)) {
                                lockedBladeParts.Add(new PlayerSaveDataManager.StoreList.StoreItem(part.name, BladeManager.BladePartType.TOP, variants[j].Id, 5500));
                            }
                        }
                    }
                }
                
                part = configurations[i].Disk;
                variants = part.GetVariants();

                for(int j = 0; j < variants.Length; j++) {
                    if(!PlayerSaveDataManager.Instance.IsPartUnlocked(new BladePartId(part.name, variants[j].Id, BladeManager.BladePartType.MIDDLE))) {
                        //if this variant isn't included in any blade configuration
                        if(!IsVariantIncludedInAnyConfiguration(variants[j].Id, BladeManager.BladePartType.MIDDLE, part.GetBladePartId().ObjectName)) {
                            //if this variant isn't already in the lockedBladeParts
                            if(!IsPartInList(lockedBladeParts, part.name, variants[j].Id)) {
                                lockedBladeParts.Add(new PlayerSaveDataManager.StoreList.StoreItem(part.name, BladeManager.BladePartType.MIDDLE, variants[j].Id, 4500));
                            }
                        }
                    }
                }

                part = configurations[i].Driver;
                variants = part.GetVariants();

                for(int j = 0; j < variants.Length; j++) {
                    if(!PlayerSaveDataManager.Instance.IsPartUnlocked(new BladePartId(part.name, variants[j].Id, BladeManager.BladePartType.BOTTOM))) {
                        //if this variant isn't included in any blade configuration
                        if(!IsVariantIncludedInAnyConfiguration(variants[j].Id, BladeManager.BladePartType.BOTTOM, part.GetBladePartId().ObjectName)) {
                            //if this variant isn't already in the lockedBladeParts
                            if(!IsPartInList(lockedBladeParts, part.name, variants[j].Id)) {
                                lockedBladeParts.Add(new PlayerSaveDataManager.StoreList.StoreItem(part.name, BladeManager.BladePartType.BOTTOM, variants[j].Id, 2500));
                            }
                        }
                    }
                }
            } else {
                if(PlayerSaveDataManager.Instance.TimeUnlocked || !configurations[i].TimeLocked) {
                    // The price is the configuration's UnlockCost times 1000, so UnlockCost 12
                    // gives 12000. The item stores the configuration Id in its variant field,
                    // which GetNumLockedVariantsInLockedBlades and CreateStoreProduct read back.
                    int cost = configurations[i].UnlockCost * 1000;
                    lockedBladeConfigurations.Add(new PlayerSaveDataManager.StoreList.StoreItem(configurations[i].name, BladeManager.BladePartType.WHOLE, configurations[i].Id, cost));
                }
            }
        }

        ArenaDesc[] arenaDescs = ArenaManager.Instance.GetArenaDescs();
        for(int i = 0; i < arenaDescs.Length; i++) {
            // Every locked arena with an Id above 0 is offered at 225000.
            if(!PlayerSaveDataManager.Instance.IsArenaUnlocked(arenaDescs[i].Id) && arenaDescs[i].Id > 0) {
                lockedArenas.Add(new PlayerSaveDataManager.StoreList.StoreItem("ARENA", BladeManager.BladePartType.ARENA, arenaDescs[i].Id, 225000));
            }
        }

        int numberOfItemsPlaced = 0;
        int numAllItemsToPlace = lockedBladeParts.Count + lockedBladeConfigurations.Count + lockedArenas.Count;
        // With eight or fewer candidates everything fits in this list. The store is then sold out
        // unless a locked configuration still holds locked, unused variants not already pooled.
        // Those variants enter the loose-part pool only once their configuration is unlocked.
        if(numAllItemsToPlace <= 8) {
            if(lockedBladeConfigurations.Count > 0) {
                int numLockedVariantsInLockedBlades = GetNumLockedVariantsInLockedBlades(lockedBladeConfigurations, lockedBladeParts);
                if(numLockedVariantsInLockedBlades < 1) {
                    this.soldOut = true;
                }
            } else {
                this.soldOut = true;
            }
        }

        // Placement order is one random configuration and one random arena first, then loose parts
        // up to eight, then the remaining configurations, then arenas. For example, 3
        // configurations, 2 arenas and 10 parts give 1 configuration, 1 arena and 6 parts, while 1
        // configuration and 2 parts give a list of 3.
        if(lockedBladeConfigurations.Count > 0) {
            // Unity's integer Random.Range excludes its upper bound, so the index always falls
            // inside the list.
            int randLockedConfigurationIndex = Random.Range(0, lockedBladeConfigurations.Count);
            storeList.AddItem(lockedBladeConfigurations[randLockedConfigurationIndex]);
            lockedBladeConfigurations.RemoveAt(randLockedConfigurationIndex);

            numberOfItemsPlaced++;
        }

        if(lockedArenas.Count > 0) {
            int randLockedArenaIndex = Random.Range(0, lockedArenas.Count);
            storeList.AddItem(lockedArenas[randLockedArenaIndex]);
            lockedArenas.RemoveAt(randLockedArenaIndex);

            numberOfItemsPlaced++;
        }

        while(numberOfItemsPlaced < 8 && lockedBladeParts.Count > 0) {
            int randLockedPartIndex = Random.Range(0, lockedBladeParts.Count);
            storeList.AddItem(lockedBladeParts[randLockedPartIndex]);
            lockedBladeParts.RemoveAt(randLockedPartIndex);

            numberOfItemsPlaced++;
        }


        while(numberOfItemsPlaced < 8 && lockedBladeConfigurations.Count > 0) {
            int randLockedConfigurationIndex = Random.Range(0, lockedBladeConfigurations.Count);
            storeList.AddItem(lockedBladeConfigurations[randLockedConfigurationIndex]);
            lockedBladeConfigurations.RemoveAt(randLockedConfigurationIndex);

            numberOfItemsPlaced++;
        }

        while(numberOfItemsPlaced < 8 && lockedArenas.Count > 0) {
            int randLockedArenaIndex = Random.Range(0, lockedArenas.Count);
            storeList.AddItem(lockedArenas[randLockedArenaIndex]);
            lockedArenas.RemoveAt(randLockedArenaIndex);

            numberOfItemsPlaced++;
        }

        // Saves with true once the list is filled, as onPurchaseMade does.
        PlayerSaveDataManager.Instance.SavePlayerData(true);
    }

    /// <summary>
    /// Counts distinct locked variants of the locked configurations' top, disk and driver parts
    /// that no configuration uses and that are not already in lockedParts. lockedBlades holds
    /// configuration Ids in mVariant. The zero-cost items built here only track duplicates and are
    /// never listed.
    /// </summary>
    private int GetNumLockedVariantsInLockedBlades(List<PlayerSaveDataManager.StoreList.StoreItem> lockedBlades, List<PlayerSaveDataManager.StoreList.StoreItem> lockedParts) {
        List<PlayerSaveDataManager.StoreList.StoreItem> bladeParts = new List<PlayerSaveDataManager.StoreList.StoreItem>();

        for(int i = 0; i < lockedBlades.Count; i++) {
            BladeConfiguration blade = BladeManager.Instance.GetBladeConfiguration(lockedBlades[i].mVariant);
            BladeLayer topLayer = blade.Layer;
            BladeVariant[] topVariants = topLayer.GetVariants();

            for(int j = 0; j < topVariants.Length; j++) {                
                if(!PlayerSaveDataManager.Instance.IsPartUnlocked(new BladePartId(topLayer.GetBladePartId().ObjectName, topVariants[j].Id, BladeManager.BladePartType.TOP))) {
                    //if this variant isn't included in any blade configuration
                    if(!IsVariantIncludedInAnyConfiguration(topVariants[j].Id, BladeManager.BladePartType.TOP, topLayer.GetBladePartId().ObjectName)) {
                        //if this variant exists in the bladeParts
                        bool itemInCurrentList = false;
                        // Two passes mark duplicates: one against variants counted for earlier
                        // configurations and one against the pool already offered. A variant
                        // shared by two locked configurations therefore counts once.
                        foreach(PlayerSaveDataManager.StoreList.StoreItem item in bladeParts) {
                           if(item.mPartName == topLayer.name && item.mVariant == topVariants[j].Id) {
                                itemInCurrentList = true;
                            }
                        }

                        foreach(PlayerSaveDataManager.StoreList.StoreItem item in lockedParts) {
                            if(item.mPartName == topLayer.name && item.mVariant == topVariants[j].Id) {
                                itemInCurrentList = true;
                            }
                        }

                        if(!itemInCurrentList) {
                            PlayerSaveDataManager.StoreList.StoreItem newItem = new PlayerSaveDataManager.StoreList.StoreItem(topLayer.name, BladeManager.BladePartType.TOP, topVariants[j].Id, 0);
                            bladeParts.Add(newItem);
                        }
                    }
                }
            }

            BladeDisk diskLayer = blade.Disk;
            BladeVariant[] diskVariants = diskLayer.GetVariants();

            for(int j = 0; j < diskVariants.Length; j++) {
                if(!PlayerSaveDataManager.Instance.IsPartUnlocked(new BladePartId(diskLayer.GetBladePartId().ObjectName, diskVariants[j].Id, BladeManager.BladePartType.MIDDLE))) {
                    //if this variant isn't included in any blade configuration
                    if(!IsVariantIncludedInAnyConfiguration(diskVariants[j].Id, BladeManager.BladePartType.MIDDLE, diskLayer.GetBladePartId().ObjectName)) {
                        //if this variant exists in the bladeParts
                        bool itemInCurrentList = false;
                        foreach(PlayerSaveDataManager.StoreList.StoreItem item in bladeParts) {
                           if(item.mPartName == diskLayer.name && item.mVariant == diskVariants[j].Id) {
                                itemInCurrentList = true;
                            }
                        }

                        foreach(PlayerSaveDataManager.StoreList.StoreItem item in lockedParts) {
                            if(item.mPartName == diskLayer.name && item.mVariant == diskVariants[j].Id) {
                                itemInCurrentList = true;
                            }
                        }

                        if(!itemInCurrentList) {
                            PlayerSaveDataManager.StoreList.StoreItem newItem = new PlayerSaveDataManager.StoreList.StoreItem(diskLayer.name, BladeManager.BladePartType.MIDDLE, diskVariants[j].Id, 0);
                            bladeParts.Add(newItem);
                        }
                    }
                }
            }

            BladeDriver driverLayer = blade.Driver;
            BladeVariant[] driverVariants = driverLayer.GetVariants();

            for(int j = 0; j < driverVariants.Length; j++) {
                if(!PlayerSaveDataManager.Instance.IsPartUnlocked(new BladePartId(driverLayer.GetBladePartId().ObjectName, driverVariants[j].Id, BladeManager.BladePartType.BOTTOM))) {
                    //if this variant isn't included in any blade configuration
                    if(!IsVariantIncludedInAnyConfiguration(driverVariants[j].Id, BladeManager.BladePartType.BOTTOM, driverLayer.GetBladePartId().ObjectName)) {
                        //if this variant exists in the bladeParts
                        bool itemInCurrentList = false;
                        foreach(PlayerSaveDataManager.StoreList.StoreItem item in bladeParts) {
                           if(item.mPartName == driverLayer.name && item.mVariant == driverVariants[j].Id) {
                                itemInCurrentList = true;
                            }
                        }

                        foreach(PlayerSaveDataManager.StoreList.StoreItem item in lockedParts) {
                            if(item.mPartName == driverLayer.name && item.mVariant == driverVariants[j].Id) {
                                itemInCurrentList = true;
                            }
                        }

                        if(!itemInCurrentList) {
                            PlayerSaveDataManager.StoreList.StoreItem newItem = new PlayerSaveDataManager.StoreList.StoreItem(driverLayer.name, BladeManager.BladePartType.BOTTOM, driverVariants[j].Id, 0);
                            bladeParts.Add(newItem);
                        }
                    }
                }
            }
        }

        return bladeParts.Count;
    }

    /// <summary>
    /// Lays panels out four to a row, 170 units apart, starting from offset (76.25, -36). Row and
    /// column come from the count before this panel is added, so the sixth panel (count 5) lands at
    /// row 1, column 1, which is (246.25, -206).
    /// </summary>
    private void CreateStoreProduct(PlayerSaveDataManager.StoreList.StoreItem storeItem) {
        float productWidth = 170; 
        float productHeight = 170; 

        int productRow = products.Count / 4;
        int productCol = products.Count % 4;

        GameObject storeProductGameObject = Instantiate(productPanelPrefab);
        StoreProductController storeProduct = storeProductGameObject.GetComponent<StoreProductController>();
        products.Add(storeProduct);
        storeProductGameObject.transform.SetParent(productContainer.transform);

        RectTransform storeProductRectTransform = storeProductGameObject.GetComponent<RectTransform>();

        storeProductRectTransform.localPosition = Vector3.zero;
        storeProductRectTransform.anchoredPosition = new Vector2(76.25f + (productCol * productWidth), -36f + (productRow * -productHeight));

        // Panels copy the container's scale.
        storeProductRectTransform.localScale = productContainer.GetComponent<RectTransform>().localScale;

        // A saved list can outlive purchases made since it was built, so an item that is already
        // unlocked is shown at cost 0. Each case builds the panel from the matching part,
        // configuration or arena, and for WHOLE and ARENA the variant field holds the Id.
        switch(storeItem.mPartType) {
            case BladeManager.BladePartType.TOP:
                if(PlayerSaveDataManager.Instance.IsPartUnlocked(new BladePartId(storeItem.mPartName, storeItem.mVariant, BladeManager.BladePartType.TOP))) {
                    storeItem.mCost = 0;
                }
                storeProduct.Init(BladeManager.Instance.GetBladeTop(new BladePartId(storeItem.mPartName, storeItem.mVariant, storeItem.mPartType)), storeItem.mVariant, storeItem.mCost);
                break;
            case BladeManager.BladePartType.MIDDLE:
                if(PlayerSaveDataManager.Instance.IsPartUnlocked(new BladePartId(storeItem.mPartName, storeItem.mVariant, BladeManager.BladePartType.MIDDLE))) {
                    storeItem.mCost = 0;
                }
                storeProduct.Init(BladeManager.Instance.GetBladeMiddle(new BladePartId(storeItem.mPartName, storeItem.mVariant, storeItem.mPartType)), storeItem.mVariant, storeItem.mCost);
                break;
            case BladeManager.BladePartType.BOTTOM:
                if(PlayerSaveDataManager.Instance.IsPartUnlocked(new BladePartId(storeItem.mPartName, storeItem.mVariant, BladeManager.BladePartType.BOTTOM))) {
                    storeItem.mCost = 0;
                }
                storeProduct.Init(BladeManager.Instance.GetBladeBottom(new BladePartId(storeItem.mPartName, storeItem.mVariant, storeItem.mPartType)), storeItem.mVariant, storeItem.mCost);
                break;
            case BladeManager.BladePartType.WHOLE:
                if(PlayerSaveDataManager.Instance.IsConfigurationUnlocked(storeItem.mVariant)) {
                    storeItem.mCost = 0;
                }
                storeProduct.Init(BladeManager.Instance.GetBladeConfiguration(storeItem.mVariant), storeItem.mVariant, storeItem.mCost);
                break;
            case BladeManager.BladePartType.ARENA:
                if(PlayerSaveDataManager.Instance.IsArenaUnlocked(storeItem.mVariant)) {
                    storeItem.mCost = 0;
                }
                storeProduct.Init(ArenaManager.Instance.GetArenaDescs(storeItem.mVariant), storeItem.mVariant, storeItem.mCost);
                break;
        }
    }

    void Update() {
    }

    protected override void OnBack() {
        ((StoreState)GameStateManager.Instance.GetCurrentState()).GoBack();
    }

    /// <summary>
    /// In overview the dialog closes, returning home when it was opened from HOME and going to
    /// INTRO otherwise. In confirmation it only drops back to overview. Mode is tested before it is
    /// changed, so one press never both cancels a confirmation and closes the store.
    /// </summary>
    public void ClosePressed() {
        if(model.Mode == "overview") {
            if(GameStateManager.Instance.PreviousState == BaseState.StateType.HOME) {
                GameStateManager.Instance.GoBack(-1);
            } else {
                GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.INTRO);
            }

            DialogManager.Instance.Hide("StoreDialog");
        }
        if(model.Mode == "confirmation") {
            model.Mode = "overview";
        }
    }

    /// <summary>
    /// Undoes Enter: it closes the overlay, removes both listeners, kills the panels and turns UI
    /// lighting off. Thumbnails of slots changed by purchases are refreshed here, once on leaving,
    /// rather than after each purchase.
    /// </summary>
    public override void Exit(bool terminate) {
        base.Exit(terminate);

        if(confirmationOverlay.IsOpen == true) {
            confirmationOverlay.Close();
        }

        this.model.RemoveEventListener("purchaseMade", onPurchaseMade);
        this.model.RemoveEventListener("change", onModelChange);

        for (int i = 0; i < products.Count; i++) {
            products[i].Kill();
        }

        CameraManager.Instance.SetUILighting(false);

        UpdateBladeThumbs();

        Exited();
    }

    /// <summary>
    /// Deducts the model's price, then unlocks what the model selected: an arena if arenaDesc is
    /// set, otherwise a configuration, otherwise the purchased part. Each matching panel is
    /// disabled and the purchase is recorded in analytics. Part purchases also equip the variant
    /// and queue its slot for a thumbnail refresh. A save and an update of both coin displays
    /// follow.
    /// </summary>
    private void onPurchaseMade() {        
        List<PlayerSaveDataManager.BladeSlot> beforeSlots = PlayerSaveDataManager.Instance.mBladeSlots;        
        PlayerSaveDataManager.Instance.ModifyPoints(-(StoreModel.Instance.price));

        if(StoreModel.Instance.arenaDesc != null) {
            for (int i = 0; i < products.Count; i++) {
                if (products[i].arenaDesc == StoreModel.Instance.arenaDesc) {
                    products[i].Disable();
                    AchievementManager.Instance.UnlockDigitalArena(StoreModel.Instance.arenaDesc);
                    PlayerSaveDataManager.Instance.UnlockArena(StoreModel.Instance.arenaDesc.Id);
                    AnalyticsManager.Instance.RecordArenaPurchase(StoreModel.Instance.arenaDesc.Id, false);
                }
            }
        }
        else if(StoreModel.Instance.bladeConfiguration != null) {
            for (int i = 0; i < products.Count; i++) {
                if (products[i].bladeConfiguration == StoreModel.Instance.bladeConfiguration) {
                    products[i].Disable();
                    // A bought configuration is added as a blade built from its three part ids,
                    // with its Id set to the configuration's Id.
                    BladeDescription newBd = new BladeDescription(StoreModel.Instance.bladeConfiguration.GetTopPartId(), StoreModel.Instance.bladeConfiguration.GetMiddlePartId(), StoreModel.Instance.bladeConfiguration.GetBottomPartId(), 1, 1, 1);
                    newBd.Id = StoreModel.Instance.bladeConfiguration.Id;

                    AnalyticsManager.Instance.RecordBladePurchase(StoreModel.Instance.bladeConfiguration.ProjectNumItemName, StoreModel.Instance.bladeConfiguration.Id, false);
                    PlayerSaveDataManager.Instance.AddBlade(newBd, false);
                }
            }
        }
        else
        {
            for (int i = 0; i < products.Count; i++) {
                if (products[i].mainPart == model.purchasedPart) {
                    products[i].Disable();
                    AchievementManager.Instance.UnlockDigitalSkin(model.purchasedPart);
                    PlayerSaveDataManager.Instance.GetBladeDatabase().AddVariant(model.purchasedPart.GetBladePartId());

                    AnalyticsManager.Instance.RecordVariantPurchase(model.purchasedPart.PartName, model.purchasedPart.GetBladePartId().VariantId);

                    PlayerSaveDataManager.BladeSlot updatedSlot = PlayerSaveDataManager.Instance.EquipVariant(model.purchasedPart.GetBladePartId());
                    AddUpdatedSlot(updatedSlot);
                }
            }    
        }     

        PlayerSaveDataManager.Instance.SavePlayerData(true);

        currencyPanel.Coins = PlayerSaveDataManager.Instance.GetNumPoints(); 
        playerPanel.SetCoins(PlayerSaveDataManager.Instance.GetNumPoints());
    }

    /// <summary>
    /// Creates the list on first use. UpdateBladeThumbs treats a null list as no changes.
    /// </summary>
    private void AddUpdatedSlot(PlayerSaveDataManager.BladeSlot slot) {
        if(this.updatedSlots == null) {
            this.updatedSlots = new List<PlayerSaveDataManager.BladeSlot>();
        }

        this.updatedSlots.Add(slot);
    }

    private void UpdateBladeThumbs() {
        if(this.updatedSlots == null) {
            // no blades were updated.
            return;
        }

        // Each slot's thumbnail is regenerated twice, once with false and once with true.
        foreach(var slot in this.updatedSlots) {
            BladeThumbManager.Instance.UpdateSlotThumb(slot, false);
            BladeThumbManager.Instance.UpdateSlotThumb(slot, true);
        }
    }

    /// <summary>
    /// Closes every panel and refreshes both coin displays. onModelChange calls it before opening
    /// the confirmation overlay.
    /// </summary>
    private void CloseProductPanel() {
        for (int i = 0; i < products.Count; i++) {
            products[i].Close();
        }
        currencyPanel.Coins = PlayerSaveDataManager.Instance.GetNumPoints(); 
        playerPanel.SetCoins(PlayerSaveDataManager.Instance.GetNumPoints());
    }

    /// <summary>
    /// Staggers panel opening by 0.05 per index: the first panel opens at 0 and the eighth at 0.35.
    /// </summary>
    private void OpenProductPanel() {
        for (int i = 0; i < products.Count; i++) {
            products[i].Open(i * 0.05f);
        }
   }

    /// <summary>
    /// Reacts to the model's Mode. Confirmation hides the panels and opens the overlay with the
    /// model's selection and price, while overview reopens the panels and closes the overlay. Other
    /// modes do nothing.
    /// </summary>
    private void onModelChange() {
        switch (model.Mode) {
            case "confirmation":
                CloseProductPanel();
                confirmationOverlay.Open(
                    StoreModel.Instance.confirmBlade,
                    StoreModel.Instance.bladeConfiguration,
                    StoreModel.Instance.arenaDesc,
                    StoreModel.Instance.price);
                // Making the overlay and then the player panel the last siblings draws both above
                // the product grid, with the player panel on top.
                confirmationOverlay.transform.SetAsLastSibling();
                playerPanel.transform.SetAsLastSibling();
                break;
            case "overview":
                OpenProductPanel();
                if (confirmationOverlay.IsOpen == true) {
                    confirmationOverlay.Close();
                }
                break;
        }
    }
}

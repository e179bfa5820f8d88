/*
 * Enters the store from the title and drives it through its tile and confirmation handlers, then
 * checks coins, unlocks and slots in the save and on screen. Some checks run a second start
 * (through BladeRoomTests) and read the save records back. The week's timing is tested by moving
 * the store list's TimeSaleStart back instead of waiting. Owned decides what counts as bought by
 * the tile's kind, and EnterStore and Leave always begin and end at INTRO.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The store from the title screen (its weekly list, buying with coins) and the rules it rests
/// on: the unlock checks that read the save, refused and made purchases, the week's refresh.
/// </summary>
[Collection("game")]
public class StoreTests
{
    /// <summary>
    /// Handed in by xUnit for the "game" collection, shared with the other test classes in it.
    /// </summary>
    readonly StartedGame mGame;

    public StoreTests(StartedGame game)
    {
        mGame = game;
    }

    [Fact]
    public void StoreOffersWhatThePlayerLacksAndABoughtBladeGetsASlotKeptAfterARestart()
    {
        int errors = EngineHost.ErrorCount;
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        StoreDialog store = EnterStore();
        StoreProductController[] tiles = Tiles(store);
        // What was bought since the list was made stays on it, marked as bought.
        Assert.Contains(tiles, tile => !Owned(tile));
        // Owned tiles show the purchased token; the others show their price with thousands
        // separators, so 1500 shows as "1,500".
        Assert.All(tiles, tile => Assert.Equal(Owned(tile) ? Translator.Instance.Token("store_purchased") : tile.price.ToString("#,##0"), Shown(tile, "priceText")));

        // The countdown runs to a week after the sale started.
        mGame.Frames(0.1f);
        // Time left is the sale start plus seven days minus now; a sale that began 2 days 5 hours
        // ago leaves 4 days 19 hours, shown as "04" and "19".
        TimeSpan left = save.GetStoreItemList().TimeSaleStart.AddDays(7) - DateTime.Now;
        Assert.Equal(((int)left.TotalDays).ToString("00"), Shown(store, "timer/daysNumberText"));
        Assert.Equal(((int)left.TotalHours % 24).ToString("00"), Shown(store, "timer/hoursNumberText"));
        // The timer is fully visible.
        Assert.Equal(1f, store.transform.Find("timer").GetComponent<CanvasGroup>().alpha);

        // The first unowned tile for a whole blade: no arena, but a configuration.
        StoreProductController blade = tiles.First(tile => tile.arenaDesc == null && tile.bladeConfiguration != null && !Owned(tile));
        int id = blade.bladeConfiguration.Id;
        // As battles pay.
        save.ModifyPoints(blade.price);
        // Coins and slot count are taken after the top-up, so the checks see only the purchase's
        // effect.
        int coins = save.GetNumPoints(), slots = save.mBladeSlots.Count;
        Buy(store, blade);
        Assert.Equal(coins - blade.price, save.GetNumPoints());
        // The coin panel shows the new balance in the same format as prices.
        Assert.Equal((coins - blade.price).ToString("#,##0"), Shown(store, "currencyPanel/currencyText"));
        Assert.Equal(Translator.Instance.Token("store_purchased"), Shown(blade, "priceText"));
        Assert.True(save.IsConfigurationUnlocked(id));
        // A bought blade gets one new slot.
        Assert.Equal(slots + 1, save.mBladeSlots.Count);

        store.Back();
        mGame.Frames(1f);
        Assert.Equal(BaseState.StateType.INTRO, mGame.State);
        BladeRoomTests.SecondStart(mGame);
        Assert.Equal(slots + 1, BladeRoomTests.Saved("PlayerData").GetSaveLoadField("NumSlots", false).Integer);
        // The new slot's index is the old count, so with 3 slots before, the blade's id is in
        // "BladeSlot3".
        Assert.Equal(id, BladeRoomTests.Saved("BladeSlot" + slots).GetSaveLoadField("Id0", false).Integer);

        // The new blade is the one the blade room shows.
        ChooseBladeDialog room = BladeRoomTests.EnterRoom(mGame, true);
        ChooseBlade shown = ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade();
        // The blade room opens on the new slot.
        Assert.Equal(slots, shown.GetCurrentSlot());
        Assert.Equal(blade.bladeConfiguration.GetTopPartId(), shown.GetCurrentTop().GetBladePartId());
        room.Back();
        mGame.Frames(1f);
        Assert.Equal(BaseState.StateType.INTRO, mGame.State);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void UnlockChecksReadWhatTheSaveKeeps()
    {
        // A new player's save as the game builds it.
        PlayerSaveDataManager fresh = new PlayerSaveDataManager();
        // Initialize builds the starting save on this separate instance, leaving the game's own
        // save untouched.
        fresh.Initialize();
        BladeConfiguration[] configurations = BladeManager.Instance.GetBladeConfigurations();
        foreach (BladeConfiguration configuration in configurations)
        {
            // A fresh save unlocks exactly the configurations marked Unlocked.
            Assert.Equal(configuration.Unlocked, fresh.IsConfigurationUnlocked(configuration.Id));
            BladePartId[] parts = { configuration.GetTopPartId(), configuration.GetMiddlePartId(), configuration.GetBottomPartId() };
            // A part is owned when a starter configuration has it (the toy's configuration shares its parts).
            Assert.All(parts, part => Assert.Equal(configurations.Any(c => c.Unlocked && new[] { c.GetTopPartId(), c.GetMiddlePartId(), c.GetBottomPartId() }.Contains(part)), fresh.IsPartUnlocked(part)));
            BladePartId otherColour = parts[0];
            otherColour.VariantId = configuration.Layer.GetVariants().First(variant => variant.Id != otherColour.VariantId).Id;
            // The same top in another variant of its layer does not count as owned.
            Assert.False(fresh.IsPartUnlocked(otherColour));
        }
        foreach (ArenaDesc arena in ArenaManager.Instance.GetArenaDescs())
        {
            Assert.Equal(arena.Unlocked, fresh.IsArenaUnlocked(arena.Id));
            // No accessory is owned at start, even for arenas that are unlocked.
            Assert.False(fresh.IsAccessoryUnlocked(arena.Id));
        }
        // Icon 1 is owned from the start; icon 4 is not.
        Assert.True(fresh.IsPlayerIconUnlocked(1));
        Assert.False(fresh.IsPlayerIconUnlocked(4));

        // Each check follows what is added to the save.
        BladeConfiguration locked = BladeManager.Instance.GetBladeConfigurations().First(configuration => !configuration.Unlocked);
        BladeDescription bought = new BladeDescription(locked.GetTopPartId(), locked.GetMiddlePartId(), locked.GetBottomPartId(), 1, 1, 1);
        // The description takes the locked configuration's id, so the configuration check can find
        // it.
        bought.Id = locked.Id;
        fresh.AddBlade(bought, false);
        Assert.True(fresh.IsConfigurationUnlocked(locked.Id));
        // Adding the blade also unlocks its parts.
        Assert.True(fresh.IsPartUnlocked(locked.GetMiddlePartId()));
        ArenaDesc volcano = ArenaManager.Instance.GetArenaDescs().First(arena => !arena.Unlocked);
        fresh.UnlockArena(volcano.Id);
        fresh.UnlockAccessory(volcano.Id);
        fresh.UnlockPlayerIcon(4);
        Assert.True(fresh.IsArenaUnlocked(volcano.Id) && fresh.IsAccessoryUnlocked(volcano.Id) && fresh.IsPlayerIconUnlocked(4));

        // The start's repair unlocks no arena that no accessory was scanned for.
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        // Snapshot of the arena flags taken before the repair runs, then compared after it.
        bool[] arenas = ArenaManager.Instance.GetArenaDescs().Select(arena => save.IsArenaUnlocked(arena.Id)).ToArray();
        Main.Instance.CleanPlayerData();
        Assert.Equal(arenas, ArenaManager.Instance.GetArenaDescs().Select(arena => save.IsArenaUnlocked(arena.Id)));
    }

    [Fact]
    public void TooFewCoinsAreRefused()
    {
        int errors = EngineHost.ErrorCount;
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        StoreDialog store = EnterStore();
        // The priciest unowned tile; the assertion below requires the player to have fewer coins
        // than that.
        StoreProductController dearest = Tiles(store).Where(tile => !Owned(tile)).OrderBy(tile => tile.price).Last();
        int coins = save.GetNumPoints();
        Assert.True(coins < dearest.price);

        dearest.OnClick();
        Assert.Equal("confirmation", StoreModel.Instance.Mode);
        StoreConfirmation confirmation = store.GetComponentsInChildren<StoreConfirmation>(true).Single();
        Assert.True(confirmation.transform.Find("notEnoughCoins").gameObject.activeSelf);
        // With too few coins the confirmation shows the warning and hides the purchase button.
        Assert.False(confirmation.transform.Find("purchaseButton").gameObject.activeSelf);
        // Calling the purchase handler anyway changes nothing: the mode stays, coins stay and
        // nothing is unlocked.
        confirmation.OnPurchaseClick();
        mGame.Frames(1f);
        Assert.Equal("confirmation", StoreModel.Instance.Mode);
        Assert.Equal(coins, save.GetNumPoints());
        Assert.False(Owned(dearest));

        confirmation.OnCancelClick();
        // Cancel returns to the overview and hides the confirmation.
        Assert.Equal("overview", StoreModel.Instance.Mode);
        Assert.False(confirmation.gameObject.activeSelf);
        Leave(store);
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void BoughtPartsAreEquippedAndBoughtArenasBecomeCurrent()
    {
        int errors = EngineHost.ErrorCount;
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        StoreDialog store = EnterStore();
        StoreProductController[] tiles = Tiles(store);
        StoreProductController part = tiles.Where(tile => tile.bladeConfiguration == null && tile.arenaDesc == null && !Owned(tile))
            .OrderBy(tile => tile.mainPart is BladeDriver ? 0 : 1).First();
        StoreProductController arena = tiles.First(tile => tile.arenaDesc != null && !Owned(tile));
        // Coins for both purchases are added, so neither is refused.
        save.ModifyPoints(part.price + arena.price);
        int coins = save.GetNumPoints();

        BladePartId id = part.mainPart.GetBladePartId();
        Buy(store, part);
        Assert.True(save.IsPartUnlocked(id));
        // A bought part is put into at least one slot.
        Assert.Contains(save.mBladeSlots, slot => slot.mTop == id || slot.mMiddle == id || slot.mBottom == id);
        // No slot keeps another variant of the bought part's object.
        Assert.DoesNotContain(save.mBladeSlots, slot => new[] { slot.mTop, slot.mMiddle, slot.mBottom }.Any(p => p.ObjectName == id.ObjectName && p != id));

        Buy(store, arena);
        Assert.True(save.IsArenaUnlocked(arena.arenaDesc.Id));
        Assert.Equal(arena.arenaDesc.Id, save.CurrentArena);
        // Coins drop by exactly the two prices.
        Assert.Equal(coins - part.price - arena.price, save.GetNumPoints());
        Leave(store);
        // The title shows the new arena.
        Assert.Equal(arena.arenaDesc.Id, ArenaManager.Instance.GetCurrentArenaId());

        // A second start keeps both, each part variant saved once.
        BladeRoomTests.SecondStart(mGame);
        Assert.Equal(arena.arenaDesc.Id, BladeRoomTests.Saved("PlayerStats").GetSaveLoadField("CurrentArena", false).Integer);
        using (BinaryReader arenas = BladeRoomTests.Saved("Arenas").GetSaveLoadField("Ids", false).BeginStreamRead())
        {
            // Same layout as at start: a count byte, then that many Int32 ids.
            Assert.Contains(arena.arenaDesc.Id, Enumerable.Range(0, arenas.ReadByte()).Select(i => arenas.ReadInt32()).ToArray());
        }
        using (BinaryReader variants = BladeRoomTests.Saved("BladeDatabase").GetSaveLoadField("Variants", false).BeginStreamRead())
        {
            BladePartId[] saved = Enumerable.Range(0, variants.ReadInt16()).Select(i => new BladePartId(
                Encoding.UTF8.GetString(variants.ReadBytes(variants.ReadByte())), variants.ReadByte(), (BladeManager.BladePartType)variants.ReadByte())).ToArray();
            Assert.Contains(id, saved);
            // Each saved variant appears once.
            Assert.Equal(saved.Distinct().Count(), saved.Length);
        }
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    [Fact]
    public void TheListIsKeptForItsWeekAndRebuiltAfterItOrAfterASoldOutVisit()
    {
        int errors = EngineHost.ErrorCount;
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        // The object the store reads, so moving its TimeSaleStart back ages the week without
        // waiting.
        PlayerSaveDataManager.StoreList list = save.GetStoreItemList();
        // A first visit makes sure a list exists before it is aged.
        Leave(EnterStore());

        // Six days into the week (as the save keeps the sale's start) the list stays.
        list.TimeSaleStart = DateTime.Now.AddDays(-6);
        string[] items = Items(list);
        StoreDialog store = EnterStore();
        Assert.Equal(items, Items(list));
        mGame.Frames(0.1f);
        // With six days gone, just under a day is left: 0 days and 23 hours.
        Assert.Equal(new[] { "00", "23" }, new[] { Shown(store, "timer/daysNumberText"), Shown(store, "timer/hoursNumberText") });
        Leave(store);

        // Once the week is over, the blade room's store button shows the badge, and the next
        // visit starts a new week; the badge is gone after it.
        list.TimeSaleStart = DateTime.Now.AddDays(-7).AddMinutes(-1);
        ChooseBladeDialog room = BladeRoomTests.EnterRoom(mGame, true);
        GameObject badge = room.transform.Find("playerPanel/StoreButton/badge").gameObject;
        Assert.True(badge.activeSelf);
        // The save records that the new items have not been seen yet.
        Assert.False(save.NewStoreItemsViewed);
        room.GetComponentsInChildren<PlayerPanel>(true).Single().OnStoreButtonClick();
        mGame.Frames(1f);
        // The visit started a new week within the last minute.
        Assert.InRange(DateTime.Now - list.TimeSaleStart, TimeSpan.Zero, TimeSpan.FromMinutes(1));
        // The rebuilt list offers nothing the player owns.
        Assert.All(Tiles((StoreDialog)DialogManager.Instance.GetDialog("StoreDialog")), tile => Assert.False(Owned(tile)));
        DialogManager.Instance.GetDialog("StoreDialog").Back();
        mGame.Frames(1f);
        room = (ChooseBladeDialog)DialogManager.Instance.GetDialog("ChooseBladeDialog");
        // The badge is gone once the new week has been visited.
        Assert.False(room.transform.Find("playerPanel/StoreButton/badge").gameObject.activeSelf);
        room.Back();
        mGame.Frames(1f);

        // After a sold-out visit the list is rebuilt and a new week starts then.
        save.StoreSoldOut = true;
        list.TimeSaleStart = DateTime.Now.AddDays(-3);
        Leave(EnterStore());
        // A sold-out visit starts a new week even three days in and clears the flag.
        Assert.InRange(DateTime.Now - list.TimeSaleStart, TimeSpan.Zero, TimeSpan.FromMinutes(1));
        Assert.False(save.StoreSoldOut);
        items = Items(list);
        Leave(EnterStore());
        // A further visit in the same week keeps the rebuilt list.
        Assert.Equal(items, Items(list));
        Assert.Equal(errors, EngineHost.ErrorCount);
    }

    /// <summary>
    /// From the title, as its store button does.
    /// </summary>
    StoreDialog EnterStore()
    {
        // Going to INTRO only when elsewhere, so an open title screen is not restarted.
        if (mGame.State != BaseState.StateType.INTRO)
        {
            mGame.GoTo(BaseState.StateType.INTRO);
        }
        ((IntroDialog)DialogManager.Instance.GetDialog("Intro")).OnStore();
        // The store opens as its own state, up to 2 seconds after the title's handler runs.
        mGame.Until(() => mGame.State == BaseState.StateType.STORE, 2f);
        return (StoreDialog)DialogManager.Instance.GetDialog("StoreDialog");
    }

    /// <summary>
    /// The device's back, which returns to the title.
    /// </summary>
    void Leave(StoreDialog store)
    {
        store.Back();
        // The fade back needs about a second of frames before INTRO is current.
        mGame.Frames(1f);
        Assert.Equal(BaseState.StateType.INTRO, mGame.State);
    }

    /// <summary>
    /// The tile, then the confirmation's purchase button; the overview comes back after the
    /// purchase animation.
    /// </summary>
    void Buy(StoreDialog store, StoreProductController tile)
    {
        tile.OnClick();
        Assert.Equal("confirmation", StoreModel.Instance.Mode);
        store.GetComponentsInChildren<StoreConfirmation>(true).Single().OnPurchaseClick();
        // A second of frames lets the purchase animation finish before the overview is checked.
        mGame.Frames(1f);
        Assert.Equal("overview", StoreModel.Instance.Mode);
    }

    static StoreProductController[] Tiles(StoreDialog store)
    {
        // Inactive tiles are included.
        return store.transform.Find("productContainer").GetComponentsInChildren<StoreProductController>(true);
    }

    static bool Owned(StoreProductController tile)
    {
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        // An arena tile is judged by its arena, a blade tile by its configuration, anything else
        // by its main part.
        return tile.arenaDesc != null ? save.IsArenaUnlocked(tile.arenaDesc.Id)
            : tile.bladeConfiguration != null ? save.IsConfigurationUnlocked(tile.bladeConfiguration.Id)
            : save.IsPartUnlocked(tile.mainPart.GetBladePartId());
    }

    static string Shown(Component owner, string path)
    {
        // Throws if no child is found at the path, which fails the test.
        return owner.transform.Find(path).GetComponent<Text>().text;
    }

    static string[] Items(PlayerSaveDataManager.StoreList list)
    {
        // Empty entries are skipped; order is kept, so comparing two results checks order as well
        // as content.
        return list.mItems.Where(item => item != null).Select(item => item.mPartName + "/" + item.mVariant).ToArray();
    }
}

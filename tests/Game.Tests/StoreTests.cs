/*
 * Drives the game through TestGame to check buying with bottle caps and with premium bundles.
 * Playing starts each test from a new save (or reopens an old one), Buy clicks a store row and
 * then Buy, and Inventory and Row read the live inventory and the saved item rows. Purchases
 * recorded in IAP shape the premium and restore tests and are cleared after each test.
 */
using System;
using Oculus.Platform;
using Xunit;

public class StoreTests : IDisposable
{
    // The store stand-in forgets what a test recorded, so no purchase leaks into another test.
    public void Dispose() => IAP.Clear();

    // A started game past the tutorial, its starter gift of 250 bottle caps in hand, the journal open on Home.
    static TestGame Playing(string folder = null)
    {
        // With a folder given, the game loads that save, so the tutorial and the gift are not
        // repeated.
        var game = new TestGame(dataFolder: folder);
        if (folder == null)
        {
            game.Started();
            game.Do("press SkipTutorial");
            game.WaitFor("250 Bottlecaps Earned!");
        }
        // Either path ends only when caps are held and Home is shown; the half second after that
        // lets the start-up finish.
        Assert.True(game.Until(() => Inventory(game).GetBottleCaps() > 0 && game.Main.Home.IsVisible));
        game.Run(0.5f);
        return game;
    }

    static PlayerInventory Inventory(TestGame game) => game.Main.Inventory;

    static DB_ItemInventory Row(TestGame game, string id)
    {
        // A new connection is opened for each read and closed on return; Find yields null while
        // the row does not exist yet.
        using var db = game.Db();
        return db.Find<DB_ItemInventory>(id);
    }

    static void Buy(TestGame game, string row)
    {
        // The store rows may appear only after some frames, so clicking waits until the row's
        // object exists.
        Assert.True(game.Until(() => UnityEngine.GameObject.Find($"Store_{row}") != null));
        game.Do($"click Store_{row}");
        game.Do("click Buy");
        game.Run(0.3f);
    }

    [Fact]
    public void BottleCapStoreBuysWithEnoughCapsSavesThemAndRefusesWithTooFew()
    {
        var game = Playing();
        int errors = game.Errors();
        game.Do("click Tab_Store");
        Assert.True(game.Until(() => UnityEngine.GameObject.Find("Store_TeleLens") != null));
        game.Do("look");
        Assert.True(game.Saw("StoreItemName: Tele Lens"));
        Assert.True(game.Saw("StorePrice: $150"));

        // What is owned cannot be bought again from the detail view still open.
        Buy(game, "TeleLens");
        // Caps go from 250 to 100 for the 150 lens; the second Buy on the lens detail must change
        // nothing.
        game.WaitFor("Purchased: Tele Lens");
        game.Do("click Buy");
        Assert.Equal(100, Inventory(game).GetBottleCaps());
        Assert.True(Inventory(game).Contains(game.Main.TeleLensItem));
        // One bird seed takes caps from 100 to 85, and the extra Buy click leaves the count at 1.
        Buy(game, "BirdSeed");
        game.Do("click Buy");
        Assert.Equal(1, Inventory(game).GetAmountFor(game.Main.BirdSeed));
        game.Do("click Store_ProCamera");
        game.Do("look");
        Assert.True(game.Saw("DetailPrice: $300"));
        game.Do("click Buy");
        // The camera's 300 is more than the 85 held, so it is refused and nothing is spent.
        game.WaitFor("Not enough bottlecaps!");
        Assert.Equal(85, Inventory(game).GetBottleCaps());
        Assert.False(Inventory(game).Contains(game.Main.ProCameraItem));
        game.Do("look");
        Assert.True(game.Saw("StorePrice: Owned"));
        // Polled, because the save can lag behind the inventory in memory.
        Assert.True(game.Until(() => Row(game, "lens_tele")?.Item_Status == 3 && game.SavedCaps() == 85));

        // Shown again, the store no longer lists the lens, the last item of its class.
        game.Do("click Tab_Home");
        game.Do("click Tab_Store");
        Assert.True(game.Until(() => UnityEngine.GameObject.Find("Store_TeleLens") == null));
        Assert.Equal(errors, game.Errors());

        // What was spent stays spent on the next start.
        var again = Playing(game.DataFolder);
        Assert.Equal(85, Inventory(again).GetBottleCaps());
        Assert.True(Inventory(again).Contains(again.Main.TeleLensItem));
    }

    [Fact]
    public void PremiumStoreListsBundlesByPriorityWithTheStorePricesAndChecksOutThroughTheStore()
    {
        // Only the gold pack gets a store price, so the explorer pack shows placeholder marks
        // instead.
        IAP.AddProduct("pack_gold", "$4.99");
        var game = Playing();
        int errors = game.Errors();
        game.Do("click Tab_Store");
        Buy(game, "PremiumPass");
        game.Do("click Tab_Premium");
        // Look is repeated because the bundle list fills in over later frames.
        Assert.True(game.Until(() => { game.Do("look"); return game.Saw("BundleTitle: Gold Pack"); }));
        // Locked because the game's output callbacks add to Lines under the same lock.
        lock (game.Lines)
        {
            int explorer = game.Lines.FindIndex(l => l == "BundleTitle: Explorer Pack"), gold = game.Lines.FindIndex(l => l == "BundleTitle: Gold Pack");
            Assert.True(explorer >= 0 && explorer < gold);
            // Each bundle's price line sits two lines after its title.
            Assert.Equal("BundlePrice: ???", game.Lines[explorer + 2]);
            Assert.Equal("BundlePrice: $4.99", game.Lines[gold + 2]);
        }

        // Unpaid: the checkout fails and nothing is unlocked.
        game.Do("click Bundle_GoldPack");
        game.Do("click ConfirmPurchase");
        game.WaitFor("Error with purchase");
        Assert.False(Inventory(game).Contains(game.Main.GoldSkin));

        // The store reports the bundle as bought: its items are unlocked and saved.
        IAP.RecordPurchase("pack_gold");
        game.Do("click Bundle_GoldPack");
        game.Do("click ConfirmPurchase");
        game.WaitFor("New items added to inventory!", 20);
        Assert.True(Inventory(game).Contains(game.Main.GoldSkin));
        Assert.True(Inventory(game).Contains(game.Main.FilterItem));
        Assert.True(game.Main.GoldPack.IsOwned);
        Assert.True(game.Until(() => Row(game, "lens_tele_gold")?.Item_Status == 3));
        Assert.Equal(errors, game.Errors());
    }

    [Fact]
    public void BundlesTheStoreReportsAsBoughtAreRestoredAtStartAndOnTheRestoreButton()
    {
        // Recorded before start-up, so the start-up restore finds exactly one purchase.
        IAP.RecordPurchase("pack_explorer");
        var game = Playing();
        int errors = game.Errors();
        Assert.True(game.Saw("Purchases found: 1"));
        Assert.True(game.Main.ExplorerPack.IsOwned);
        Assert.True(Inventory(game).Contains(game.Main.NaturalistGuide));
        Assert.True(Inventory(game).Contains(game.Main.StrapItem));

        // Recorded after start-up, so only the restore button brings it in, making two in all.
        IAP.RecordPurchase("pack_gold");
        game.Do("click Tab_Store");
        Buy(game, "PremiumPass");
        game.Do("click Tab_Premium");
        game.Do("click RestorePurchases");
        game.WaitFor("Restoring purchases");
        game.WaitFor("Purchases found: 2", 20);
        game.Run(0.3f);
        Assert.True(Inventory(game).Contains(game.Main.GoldSkin));
        Assert.Equal(errors, game.Errors());
    }

    [Fact]
    public void PurchaseRules()
    {
        var game = Playing();
        int errors = game.Errors();
        var store = game.Main.CapStore;
        var inventory = Inventory(game);
        int failures = 0;
        // Counts the failure events the store raises, checked against one at the end.
        store.OnPurchaseFailed.AddListener(() => failures++);

        // The charge is the price times the quantity; the exact amount is enough.
        inventory.Spend(inventory.GetBottleCaps() - 45);
        // The charge is price times quantity: three bird seeds use exactly the 45 caps left,
        // ending at 0.
        Assert.True(store.AttemptPurchaseItem(game.Main.BirdSeed, 3));
        Assert.Equal(0, inventory.GetBottleCaps());
        Assert.Equal(3, inventory.GetAmountFor(game.Main.BirdSeed));

        // A consumable's count stops at its maximum.
        inventory.AddBottleCaps(100);
        // Of four bought, only two fit below the maximum of 5, yet 60 caps are charged, leaving
        // 40.
        Assert.True(store.AttemptPurchaseItem(game.Main.BirdSeed, 4));
        Assert.Equal(5, inventory.GetAmountFor(game.Main.BirdSeed));
        Assert.Equal(40, inventory.GetBottleCaps());

        // One cap short: nothing is spent or added, and the failure is raised.
        inventory.Spend(1);
        // At 39 caps the pass is refused.
        Assert.False(store.AttemptPurchaseItem(game.Main.PremiumPass));
        Assert.Equal(39, inventory.GetBottleCaps());
        Assert.False(inventory.Contains(game.Main.PremiumPass));
        Assert.Equal(1, failures);
        Assert.Equal(errors, game.Errors());
    }
}

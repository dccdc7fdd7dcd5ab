/*
 * Checks the journal in a running game: when its key opens it, what the Credits, Home, Album, Life
 * List and Inventory pages show, how tabs look when pointed at, selected or locked, and how a key
 * unlocks or hides a tab. It also checks the credits CSV parser on its own. The helpers are
 * shared: Playing yields a game on Home past the tutorial, Rows reads the visible rows of a list,
 * Owned reads the save, and Shown prints the scene before matching a line. Most tests note the
 * error count first and require it unchanged at the end.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class JournalTests
{
    // A started game past the tutorial with the journal open on Home (or a later start on the same save).
    static TestGame Playing(string folder = null)
    {
        // With a folder, the game restarts on that existing save, so neither Started nor the
        // tutorial skip is repeated; the wait below covers both cases.
        var game = new TestGame(dataFolder: folder);
        if (folder == null)
        {
            game.Started();
            game.Do("press SkipTutorial");
        }
        // Caps above zero and a visible Home mark the game as ready; the half-second run lets
        // pages settle before a test looks at them.
        Assert.True(game.Until(() => game.Main.Inventory.GetBottleCaps() > 0 && game.Main.Home.IsVisible));
        game.Run(0.5f);
        return game;
    }

    /// <summary>
    /// Row names come in the list's order, counting only instances whose own object is active.
    /// GameObject.Find sees only active objects, so the list must be shown when this is called.
    /// </summary>
    static string[] Rows(string list) =>
        GameObject.Find(list).GetComponent<UIList>().activeInstances.Where(r => r.activeSelf).Select(r => r.name).ToArray();

    // The save holds the item as owned.
    internal static bool Owned(TestGame game, string id)
    {
        // Opens the save database for this one check and disposes it on return.
        using var db = game.Db();
        // Item_Status 3 counts as owned. With no row for the id, the null-conditional gives null,
        // and null == 3 is false, so a missing item is not owned.
        return db.Find<DB_ItemInventory>(id)?.Item_Status == 3;
    }

    static bool Shown(string line, TestGame game)
    {
        // Prints the current state first, so the match is made against fresh output rather than an
        // older look.
        game.Do("look");
        return game.Saw(line);
    }

    [Fact]
    public void TheJournalOpensOnlyWithItsKeyAndItsTabsShowTheirPages()
    {
        var game = new TestGame().Started();
        // Before the tutorial is skipped, the key leaves the journal closed.
        game.Do("press OpenJournal");
        Assert.False(game.Main.Journal.gameObject.activeSelf);
        game.Do("press SkipTutorial");
        Assert.True(game.Until(() => game.Main.Home.IsVisible && game.Main.Inventory.GetBottleCaps() > 0));
        // Errors logged so far; the test ends by requiring that none were added.
        int errors = game.Errors();
        Assert.False(game.Main.AlbumMenu.gameObject.activeSelf);

        // Home is already up after the tutorial, so the first press closes the journal and the
        // second reopens it.
        game.Do("press OpenJournal");
        Assert.False(game.Main.Journal.gameObject.activeSelf);
        game.Do("press OpenJournal");
        Assert.True(game.Main.Journal.gameObject.activeSelf);
        game.Do("click Tab_Premium");
        // The premium tab is locked here, so its click is refused with this message instead of
        // opening a page.
        Assert.True(game.Saw("'Tab_Premium' has no button that can be pressed"));
        game.Do("click Tab_Credits");
        // Credits replaces Home rather than showing beside it.
        Assert.True(game.Main.CreditsPage.IsVisible);
        Assert.False(game.Main.Home.gameObject.activeSelf);
        // Shown runs look once; the Saw checks that follow match lines of that same output, one
        // discipline title and then its names joined by newlines.
        Assert.True(Shown("Discipline: Design", game));
        Assert.True(game.Saw("Names: Ada Moss\nDev Rao\nFinn Hale"));
        Assert.True(game.Saw("Discipline: Art"));
        Assert.True(game.Saw("Names: Cleo Park\nEve Lund"));
        Assert.Equal(errors, game.Errors());
    }

    [Fact]
    public void HomeShowsTheDailyMissionsAndTheBottleCaps()
    {
        var game = Playing();
        int errors = game.Errors();
        // Five milestones are active, and the three daily missions are listed as rows on Home.
        game.WaitFor("Milestones active: 5");
        Assert.True(game.Until(() => Rows("HomeMissions").Length == 3));
        // Retried with a fresh look each time, since Home's text may catch up a moment after the
        // page opens.
        Assert.True(game.Until(() => Shown("BottleCaps: 250", game)));
        Assert.True(game.Saw("RainbowCaps: 0"));
        // Adding 5 to the 250 shown must move Home to 255 without reopening the page.
        game.Main.Inventory.AddBottleCaps(5);
        Assert.True(game.Until(() => Shown("BottleCaps: 255", game)));

        // Shown again after another page, Home still follows the inventory.
        game.Do("click Tab_Album");
        game.Do("click Tab_Home");
        // The save data is changed directly, so TriggerInventoryUpdate announces the change; Home
        // must pick it up after being hidden and shown again by the two tab clicks above.
        game.Main.Inventory.GetDataToSave().RainbowCaps = 7;
        game.Main.Inventory.TriggerInventoryUpdate();
        Assert.True(game.Until(() => Shown("RainbowCaps: 7", game)));
        Assert.Equal(errors, game.Errors());
    }

    [Fact]
    public void TheAlbumListsThePhotosShowsTheFirstOrTheClickedOneAndFollowsNewPhotos()
    {
        var game = Playing();
        int errors = game.Errors();
        // Takes the camera in hand; each shutter press is followed by a second of running so both
        // photos are stored before the album opens.
        game.Do("grab HandheldCamera(Clone)");
        game.Do("press Shutter");
        game.Run(1f);
        game.Do("press Shutter");
        game.Run(1f);
        game.Do("click Tab_Album");
        // The album data is read once; its entries are compared by reference with the texture on
        // the detail view.
        var album = game.Main.Inventory.GetPlayerAlbumData();
        // Editor.Get reads the named private fields: the detail view of the album menu, then its
        // photo image.
        var picture = (RawImage)Editor.Get(Editor.Get(game.Main.AlbumMenu, "display_PhotoDetail"), "photo");
        Assert.True(game.Until(() => Rows("AlbumList").Length == 2));
        Assert.Equal(new[] { "Photo_1", "Photo_2" }, Rows("AlbumList"));
        // With nothing clicked, the detail view shows the first photo.
        Assert.Same(album[0].PhotoTexture, picture.texture);
        game.Do("click Photo_2");
        Assert.Same(album[1].PhotoTexture, picture.texture);
        // A new photo adds a row and sets the detail view back to the first photo, not the one
        // clicked.
        game.Do("press Shutter");
        Assert.True(game.Until(() => Rows("AlbumList").Length == 3));
        Assert.Same(album[0].PhotoTexture, picture.texture);
        Assert.Equal(errors, game.Errors());
    }

    [Fact]
    public void TheLifeListShowsTheSavedBirdsWithFramesDetailsBestPhotoAndCalls()
    {
        // The first game writes two discoveries, half a second apart, and waits until both
        // life-list rows and the caps are saved before a second game opens the same folder.
        var first = Playing();
        var robin = first.Main.Birds.Find(b => b.itemID == "bird_robin");
        var owl = first.Main.Birds.Find(b => b.itemID == "bird_owl");
        SaveManager.Instance.DiscoverBird(robin);
        first.Run(0.5f);
        SaveManager.Instance.DiscoverBird(owl);
        Assert.True(first.Until(() => { using var db = first.Db(); return db.Table<DB_Lifelist>().Count() == 2 && first.SavedCaps() > 0; }));

        // The restarted game must build the life list from the save alone.
        var game = Playing(first.DataFolder);
        game.Do("click Tab_LifeList");
        Assert.True(game.Until(() => Rows("BirdList").Length == 2));
        // Frames follow rarity here: the robin gets the common frame and the owl the rare one.
        Assert.True(game.Until(() => game.Saw("[look] Bird_Robin/Frame: common-frame") && game.Saw("[look] Bird_BarnOwl/Frame: rare-frame")));
        // The discovery date shown is today in the provider's display format, as both birds were
        // found during this test.
        Assert.True(game.Until(() => Shown("BirdName: Robin", game) && game.Saw("BirdClass: Perch Hopper")
            && game.Saw("Discovered: " + System.DateTime.Now.ToString(BirdseedDBDataProvider.displayDateFormat))));
        var best = (RawImage)Editor.Get(Editor.Get(game.Main.LifeList, "view_Photo"), "photo");
        // No photo of the robin exists yet, so the best-photo view shows the no-photo-yet texture.
        Assert.Equal("no-photo-yet", best.texture.name);
        game.Do("click BirdCall");
        Assert.True(game.Saw("[bird call] plays"));

        // A bird without calls: the button plays nothing.
        game.Main.Birds.Find(b => b.itemID == "bird_owl").Calls = new AudioClip[0];
        game.Do("click Bird_BarnOwl");
        Assert.True(game.Until(() => Shown("BirdRarity: rare", game)));
        game.Run(1f);
        // Counts earlier plays only after a one-second wait, so a call still running from the
        // robin is not taken for a new one.
        int before = game.Lines.Count(l => l == "[bird call] plays");
        game.Do("click BirdCall");
        game.Run(0.3f);
        Assert.Equal(before, game.Lines.Count(l => l == "[bird call] plays"));
        // Requires no line starting with '! ' and no logged errors at all, stricter than the
        // baseline comparison used elsewhere.
        Assert.DoesNotContain(game.Lines, l => l.StartsWith("! "));
        Assert.Equal(0, game.Errors());
    }

    [Fact]
    public void TheInventoryListsOwnedStoreItemsByFilterWithAttributesAndHandsOutASkin()
    {
        var game = Playing();
        int errors = game.Errors();
        game.Do("click Tab_Store");
        // Store rows appear after the tab opens, so the test waits for the row before clicking it.
        Assert.True(game.Until(() => GameObject.Find("Store_TeleLens") != null));
        game.Do("click Store_TeleLens");
        game.Do("click Buy");
        Assert.True(game.Until(() => Owned(game, "lens_tele")));
        game.Do("click Tab_Inventory");
        Assert.True(game.Until(() => Rows("ItemList").Length == 2));
        // The film refill is owned without a purchase; the bought lens joins it, in this order.
        Assert.Equal(new[] { "Item_FilmRefill", "Item_TeleLens" }, Rows("ItemList"));
        game.Do("click Filter_Lenses");
        Assert.True(game.Until(() => Rows("ItemList").Length == 1));
        // The lens filter leaves the one lens, whose attribute and description are then shown.
        Assert.True(game.Until(() => Shown("AttributeName: Reach", game)));
        Assert.True(game.Saw("ItemDescription: Reaches birds far away."));
        Assert.True(game.Until(() => Rows("Skins").Length == 2));
        Assert.Equal(new[] { "Skin_TeleLens", "Skin_TeleLensForest" }, Rows("Skins"));
        // Choosing the forest skin spawns the lens object, reported by the Spawned line.
        game.Do("click Skin_TeleLensForest");
        game.WaitFor("Spawned: TeleLens(Clone)");

        // A filter with nothing owned leaves the list empty; the skins of an item with none stay hidden.
        game.Do("click Filter_Guides");
        Assert.True(game.Until(() => Rows("ItemList").Length == 0));
        game.Do("click Filter_Consumables");
        Assert.True(game.Until(() => Rows("ItemList").Length == 1 && Rows("ItemList")[0] == "Item_FilmRefill"));
        // GameObject.Find returns null for inactive objects, so this proves the Skins list is
        // hidden for the film refill, which has no skins.
        Assert.Null(GameObject.Find("Skins"));
        Assert.Equal(errors, game.Errors());
    }

    [Fact]
    public void ButtonsPlayTheirTransitionsAndTabsShowSelectedAndLockedLooks()
    {
        var game = Playing();
        int errors = game.Errors();
        // A tab counts as selected when its icon is white and its button can no longer be pressed.
        bool Selected(string tab) => GameObject.Find(tab + "/Icon").GetComponent<Image>().color == Color.white && !GameObject.Find(tab).GetComponent<Button>().interactable;
        Assert.True(game.Until(() => game.Saw("Milestones active:") && Selected("Tab_Home")));
        game.Run(0.5f);
        Assert.True(Selected("Tab_Home"));
        // The locked premium tab shows the locked icon in black.
        Assert.True(game.Saw("[look] Tab_Premium/Icon: locked-tab, black"));
        // Pointing widens the album tab's graphic from 120 to 140; pointing at another tab returns
        // it to 120.
        game.Do("point Tab_Album");
        game.Run(0.5f);
        Assert.True(game.Saw("[look] Tab_Album/Graphic: white, size 140x40"));
        game.Do("point Tab_Store");
        game.Run(0.5f);
        Assert.True(game.Saw("[look] Tab_Album/Graphic: white, size 120x40"));
        // Clicking makes the store tab selected, with a white icon and a grey graphic.
        game.Do("click Tab_Store");
        game.Run(0.5f);
        Assert.True(game.Saw("[look] Tab_Store/Icon: store-icon, white"));
        Assert.True(game.Saw("[look] Tab_Store/Graphic: grey"));
        Assert.True(game.Until(() => GameObject.Find("Store_TeleLens") != null));
        game.Do("click Store_TeleLens");
        game.Do("click Buy");
        // A purchase must leave the store tab selected, checked after the Purchased line appears.
        game.WaitFor("Purchased: Tele Lens");
        game.Run(0.5f);
        Assert.True(Selected("Tab_Store"));

        // The selected tab, shown again with the journal, is still not interactable and keeps its grey look.
        var store = GameObject.Find("Tab_Store/Graphic").GetComponent<Image>();
        // Two presses close and reopen the journal.
        game.Do("press OpenJournal");
        game.Do("press OpenJournal");
        Assert.True(game.Until(() => store.isActiveAndEnabled && !store.GetComponentInParent<Button>().interactable && store.color == Color.gray));

        // A click outranks the select look on a graphic that has both.
        game.Do("click Tab_Inventory");
        // The filter's own graphic, and the state controller found on it or its parents.
        var filter = GameObject.Find("Filter_Lenses/Graphic");
        var states = filter.GetComponentInParent<CyviVel.UIUtils.UIStateController>();
        // A transition added at run time: on Clicked, it tints only the filter graphic black.
        states.transitions.Add(new CyviVel.UIUtils.UIStateController.UIElementTransition
        {
            targetGameObjects = new System.Collections.Generic.List<GameObject> { filter },
            triggers = { CyviVel.UIUtils.UIStateController.UIEventTrigger.Clicked },
            transitionType = CyviVel.UIUtils.UIStateController.TransitionType.ColorTint,
            targetColor = Color.black,
        });
        states.UpdateOriginalStates();
        game.Do("click Filter_Lenses");
        Assert.True(game.Until(() => filter.GetComponent<Image>().color == Color.black));
        Assert.Equal(errors, game.Errors());
    }

    [Fact]
    public void ATabIsUnlockedShownLockedOrHiddenByItsKey()
    {
        var game = Playing();
        int errors = game.Errors();
        // The premium pass is the key of the premium tab; at start the tab is shown but not
        // pressable.
        var key = game.Main.PremiumPass;
        var tab = GameObject.Find("Tab_Premium");
        var button = tab.GetComponent<Button>();
        Assert.True(tab.activeSelf);
        Assert.False(button.interactable);

        // Hiding the key and re-evaluating unlocks hides the tab altogether.
        game.Main.Inventory.SetElementVisible(key, false);
        game.Main.Journal.EvaluateUnlocks();
        Assert.False(tab.activeSelf);

        // Unlocking through the inventory shows the tab again and makes it pressable; 0.3 seconds
        // of running lets the journal react.
        key.Unlock(game.Main.Inventory);
        game.Run(0.3f);
        Assert.True(tab.activeSelf);
        Assert.True(button.interactable);
        game.Do("click Tab_Premium");
        Assert.True(game.Main.PremiumMenu.IsVisible);
        Assert.Equal(errors, game.Errors());
    }

    [Theory]
    [InlineData("Art,,Code\nA,,B\n\nC,,D", "Art:A,C|Code:B,D")]
    [InlineData("Art\r\nA\r\nB", "Art:A,B")]
    [InlineData("Art,x,Code\nA,skip,B", "Art:A|Code:B")]
    [InlineData(",,Code\nA,,B", "Code:B")]
    [InlineData("Art,,Code\nA,,B,,Extra\n,,C", "Art:A|Code:B,C")]
    [InlineData("  ", "")]
    public void TheCreditsParserReadsTitlesFromEvenColumnsAndNamesBelowThem(string csv, string expected)
    {
        // In the first case, titles Art and Code sit in columns 0 and 2, the blank line is skipped
        // and names gather by column, giving Art:A,C|Code:B,D. The other cases show that odd
        // columns such as x or skip are ignored, a blank title drops its column, and a column past
        // the last title is dropped. Empty cells add no name, CRLF splits like LF, and blank input
        // yields no disciplines.
        var data = CreditsCsvParser.Parse(csv);
        // Each discipline is joined as title:names and the disciplines are joined with '|', so no
        // disciplines gives the empty string.
        Assert.Equal(expected, string.Join("|", data.Disciplines.Select(d => d.DisciplineTitle + ":" + string.Join(",", d.Names))));
    }
}

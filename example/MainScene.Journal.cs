// The journal: Menu_Journal with its TabGroup, one Tab_Journal (TabHeader, UIStateController) a page, each locked or hidden
// by its MenuKey; the pages Home (daily missions view, bottle caps, rainbow caps), Album (View_Photo detail and photo rows),
// Life List (bird rows with rarity frames, View_BirdDefinition with its bird-call AudioSource, best photo), Inventory (filter
// tabs, item rows, detail with attributes and skins), Credits (View_Credits over a CSV) and the missions page; the
// open-journal action. The tutorial-completed milestone gives the journal, page keys and a starter gift of bottle caps.
// LookEcho, RowName and AudioEcho are the renderer's and speakers' stand-ins for a graphic, a list row and an audio source.
using System.Collections.Generic;
using AYellowpaper.SerializedCollections;
using CyviVel.UIUtils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Editor;

public partial class MainScene
{
    public Menu_Journal Journal;
    public TabGroup JournalTabs;
    public Menu_Home Home;
    public Menu_Album AlbumMenu;
    public Menu_LifeList LifeList;
    public Menu_Inventory InventoryMenu;
    public MenuBase CreditsPage;
    public UnlockableItem_Reward StarterCaps;
    public UnlockableItem ForestSkin;
    Transform journalPages, journalTabBar;
    /// <summary>
    /// One MenuKey per page name, filled by PageKey. Because the key object is cached, a name
    /// always gives the same asset. So the key Menu_Journal holds as JournalKey, the key mapped to
    /// a tab in keysToTabs and the key given on tutorial completion are one object.
    /// </summary>
    readonly Dictionary<string, MenuKey> pageKeys = new Dictionary<string, MenuKey>();

    /// <summary>
    /// Fed to View_Credits as a TextAsset named Credits when the credits page is built.
    /// </summary>
    public const string CreditsCsv = "Design,,Code,,Art\nAda Moss,,Ben Ortiz,,Cleo Park\nDev Rao,,,,Eve Lund\n\nFinn Hale,,Gus Ito,,";

    // A journal page's key, made on first call from any Build step and put in the catalogue.
    public MenuKey PageKey(string page)
    {
        // A miss builds the asset and registers it; a hit returns the cached key untouched, so the
        // catalogue gets each page key once however often its name is asked for. For example
        // PageKey("lifelist") first makes asset MenuKey_lifelist with itemID menu_lifelist and
        // display name Menu Key lifelist.
        if (!pageKeys.TryGetValue(page, out var key))
        {
            key = Asset<MenuKey>("MenuKey_" + page, ("itemID", "menu_" + page), ("DisplayName", "Menu Key " + page),
                ("unlockableItemClass", UnlockableItemClass.MenuKey));
            pageKeys[page] = key;
            AddToCatalogue(key);
        }
        return key;
    }

    /// <summary>
    /// Registers an item in Items and, when a catalogue exists, makes sure its items list holds it
    /// too, then sends OnValidate so the catalogue's OnValidate runs on the updated list. With no
    /// catalogue only Items gets the item and nothing is sent.
    /// </summary>
    void AddToCatalogue(UnlockableItem item)
    {
        Items.Add(item);
        // A reference check: when the catalogue's items list is the Items list itself, the add
        // above already put the item there, and adding it again would list it twice.
        if (Catalogue != null && Catalogue.items != Items) Catalogue.items.Add(item);
        if (Catalogue != null) Engine.Send(Catalogue, "OnValidate");
    }

    static Sprite JournalPic(string name)
    {
        // An 8x8 blank texture over its full rect with a centred pivot. Only the name tells these
        // sprites apart, and LookEcho prints a sprite by that name, e.g. the frame sprites named
        // after each rarity.
        var sprite = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    static TMP_Text JournalText(string name, Transform parent, string text = "")
    {
        var t = Add<TextMeshProUGUI>(name, parent);
        t.text = text;
        return t;
    }

    /// <summary>
    /// The click listener is persisted only when a target is given; the GetItem button in the
    /// inventory detail is made without one, so its onClick is left empty here.
    /// </summary>
    static Button JournalButton(string name, Transform parent, Object target = null, string method = null, params object[] args)
    {
        var b = Add<Button>(name, parent);
        if (target != null) b.onClick.AddPersistentListener(target, method, args);
        return b;
    }

    static UIList JournalList(string name, Transform parent) => Add<UIList>(name, parent);

    // A list row prefab, named in the console after its label (or its place in the list when it has none).
    static T JournalRow<T>(string name, string prefix, string label = null) where T : Component
    {
        // Prefab makes the row's root and RowName goes on that root; when a label is asked for, a
        // text child of that name becomes the RowName's label. Callers reuse that label as a view
        // field, so the text the player sees and the row's console name come from the same object.
        // The returned component is added last, on the same root.
        var row = Prefab(name);
        var namer = row.AddComponent<RowName>();
        namer.Prefix = prefix;
        if (label != null) namer.Label = JournalText(label, row.transform);
        return row.AddComponent<T>();
    }

    View_Photo JournalPhotoView(string name, Transform parent, string prefix)
    {
        // Builds a View_Photo on a new child and fills its serialized fields with child graphics.
        // The prefix keeps child names apart between the album detail, each album thumbnail and
        // the life list's best photo, e.g. PhotoBird, ThumbBird and BestBird.
        var view = Add<View_Photo>(name, parent);
        Set(view, "photo", Add<RawImage>(prefix + "Picture", view.transform));
        Set(view, "birdName", JournalText(prefix + "Bird", view.transform));
        Set(view, "behaviour", JournalText(prefix + "Behaviour", view.transform));
        Set(view, "rarity", JournalText(prefix + "Rarity", view.transform));
        Set(view, "date", JournalText(prefix + "Date", view.transform));
        Set(view, "lens", JournalText(prefix + "Lens", view.transform));
        var stars = Add<StarScoreDisplays>(prefix + "Stars", view.transform);
        for (int i = 0; i < 3; i++) Add<Image>("Star", stars.transform);
        Set(view, "stars", stars);
        return view;
    }

    View_BirdDefinition JournalBirdView(GameObject on, string prefix, bool detail)
    {
        // Adds the view to the given object rather than to a new child, so the row or detail
        // object itself is the View_BirdDefinition. A list row asks for detail false and gets only
        // its title and picture.
        var view = on.AddComponent<View_BirdDefinition>();
        Set(view, "t_title", JournalText(prefix + "Name", on.transform));
        Set(view, "t_bigImage", Add<Image>(prefix + "Picture", on.transform));
        if (!detail) return view;
        Set(view, "t_rarity", JournalText(prefix + "Rarity", on.transform));
        Set(view, "t_class", JournalText(prefix + "Class", on.transform));
        Set(view, "t_discoveredon", JournalText(prefix + "Discovered", on.transform));
        var rarity = Add<RarityDisplay>(prefix + "RarityStars", on.transform);
        for (int i = 0; i < 3; i++) Add<Image>("Star", rarity.transform);
        Set(view, "rarityDisplay", rarity);
        var audio = on.AddComponent<AudioSource>();
        // The source stays silent until something calls Play on it, such as the BirdCall button's
        // DoCall; AudioEcho then prints one line on each start.
        audio.playOnAwake = false;
        Set(view, "audioSource", audio);
        on.AddComponent<AudioEcho>().Label = "bird call";
        return view;
    }

    partial void BuildJournal()
    {
        // Passing true finds the UIDefaults even when it sits under an inactive object.
        var defaults = UI.GetComponentInChildren<UIDefaults>(true);
        Set(defaults, "unknownTab", JournalPic("locked-tab"));
        Set(defaults, "DefaultPhoto", new PhotoData(new Texture2D(8, 8) { name = "no-photo-yet" }));
        // The rarity frames live in a SerializedDictionary inside the BirdRarityFrames. Every
        // BirdRarity value gets a sprite named after it with a -frame suffix, so no rarity lacks a
        // frame, and a row's Frame LookEcho prints which one is shown.
        var frames = (BirdRarityFrames)Get(defaults, "rarityFrames");
        var frameSprites = (SerializedDictionary<BirdRarity, Sprite>)Get(frames, "AssetDictionary");
        foreach (BirdRarity r in System.Enum.GetValues(typeof(BirdRarity))) frameSprites[r] = JournalPic(r + "-frame");

        Journal = Add<Menu_Journal>("Menu_Journal", UI.transform);
        // The journal starts inactive; it is opened through HandleOpenInput from the open-journal
        // action.
        Journal.gameObject.SetActive(false);
        Set(Journal, "JournalKey", PageKey("journal"));
        JournalTabs = Journal.gameObject.AddComponent<TabGroup>();
        Set(Journal, "tabGroup", JournalTabs);
        // The tab bar and page containers, and JournalTabs above, must exist before the first
        // AddJournalTab call. That call parents pages and tabs under them and registers into
        // JournalTabs.
        journalTabBar = Obj("Tabs", Journal.transform).transform;
        journalPages = Obj("Pages", Journal.transform).transform;
        // The open-journal action calls HandleOpenInput, as the PlayerInput's events wired in the editor do.
        var open = Action("OpenJournal").action;
        // An Input System action raises performed only while enabled, so without Enable the
        // handler below would never run.
        open.Enable();
        open.performed += _ => Journal.HandleOpenInput();

        Home = Add<Menu_Home>("Menu_Home", UI.transform);
        // MissionsView reads MissionRowPrefab at the time of this call, so the home page's mission
        // rows use whatever prefab BuildMissionsMenu has set by then.
        Set(Home, "view_DailyMilestones", MissionsView("HomeMissions", "HomeMissionRows", Home.transform));
        // Each currency view gets its own text, created as a sibling under Home rather than under
        // the view.
        Set(Add<View_BottleCaps>("BottleCapsView", Home.transform), "text", JournalText("BottleCaps", Home.transform));
        Set(Add<View_HardCurrency>("RainbowCapsView", Home.transform), "text", JournalText("RainbowCaps", Home.transform));
        AddJournalTab("Home", Home, PageKey("home"));

        AlbumMenu = Add<Menu_Album>("Menu_Album", UI.transform);
        Set(AlbumMenu, "m_list", JournalList("AlbumList", AlbumMenu.transform));
        Set(AlbumMenu, "display_PhotoDetail", JournalPhotoView("PhotoDetail", AlbumMenu.transform, "Photo"));
        // Rows built with no label are named by place: the third album row in its list becomes
        // Photo_3.
        var photoRow = JournalRow<Button_PhotoAlbum>("PhotoRow", "Photo_");
        photoRow.gameObject.AddComponent<Button>();
        Set(photoRow, "view_Photo", JournalPhotoView("Thumb", photoRow.transform, "Thumb"));
        Set(AlbumMenu, "buttonPrefab", photoRow);
        AddJournalTab("Album", AlbumMenu, PageKey("album"));

        LifeList = Add<Menu_LifeList>("Menu_LifeList", UI.transform);
        Set(LifeList, "m_list", JournalList("BirdList", LifeList.transform));
        var birdRow = JournalRow<Button>("BirdRow", "Bird_");
        var birdRowView = JournalBirdView(birdRow.gameObject, "Listed", false);
        // The RowName label is set once the view exists, pointing it at the view's title. A row
        // whose title reads Blue Jay is then named Bird_BlueJay in the console.
        birdRow.GetComponent<RowName>().Label = (TMP_Text)Get(birdRowView, "t_title");
        var lifeButton = birdRow.gameObject.AddComponent<Button_LifeList>();
        Set(lifeButton, "view", birdRowView);
        // The rarity frame image, with a LookEcho so each change of frame is printed once it has
        // settled.
        var frame = Add<Image>("Frame", birdRow.transform);
        frame.gameObject.AddComponent<LookEcho>();
        Set(lifeButton, "_frame", frame);
        Set(LifeList, "buttonPrefab", lifeButton);
        var birdDetail = JournalBirdView(Obj("BirdDetail", LifeList.transform), "Bird", true);
        // The call button sits on the detail object and calls DoCall on that same view, the one
        // holding the AudioSource.
        JournalButton("BirdCall", birdDetail.transform, birdDetail, "DoCall");
        Set(LifeList, "birdDisplayElement", birdDetail);
        Set(LifeList, "view_Photo", JournalPhotoView("BestPhoto", LifeList.transform, "Best"));
        Set(LifeList, "defaultDisplayPhoto", PhotoSearchOptions.HighScore);
        AddJournalTab("Life List", LifeList, PageKey("lifelist"));

        // Runs between the life list and the credits so the inventory is the fourth tab. This
        // method gives the tabs indices Home 0, Album 1, Life List 2, Inventory 3, Credits 4, and
        // Missions 5 when that page exists.
        BuildJournalInventory();

        CreditsPage = Add<MenuBase>("Menu_Credits", UI.transform);
        CreditsPage.onShown.AddPersistentListener(CreditsPage, "UpdateViews");
        var credits = Add<View_Credits>("Credits", CreditsPage.transform);
        // The credits text reaches View_Credits as a TextAsset built from CreditsCsv.
        Set(credits, "creditsCsv", new TextAsset(CreditsCsv) { name = "Credits" });
        Set(credits, "uIList", JournalList("CreditsList", CreditsPage.transform));
        var creditsRow = JournalRow<CreditsDisciplineView>("CreditsRow", "Credits_", "Discipline");
        // The discipline title is the RowName's label text, so each credits row is named Credits_
        // plus its title without spaces.
        Set(creditsRow, "title", creditsRow.GetComponent<RowName>().Label);
        Set(creditsRow, "names", JournalText("Names", creditsRow.transform));
        Set(credits, "creditsPrefab", creditsRow);
        AddJournalTab("Credits", CreditsPage, PageKey("credits"));

        // The missions page is made by BuildMissionsMenu and gets a tab only if that has already
        // run. Its page key is still made and given on tutorial completion either way.
        if (MissionsMenu != null) AddJournalTab("Missions", MissionsMenu, PageKey("missions"));

        // A reward item worth 250 bottle caps, handed out with the tutorial milestone's unlocks.
        StarterCaps = Asset<UnlockableItem_Reward>("Starter Bottle Caps", ("itemID", "reward_caps_starter"), ("DisplayName", "Starter Bottle Caps"),
            ("bottleCapsAwarded", 250), ("unlockableItemClass", UnlockableItemClass.Reward));
        // Appends after anything already in TutorialCompleted's unlocks, including the forest skin
        // from BuildJournalInventory. The store key is made here if no earlier PageKey call made
        // it, and each key is the same object the journal maps to its tab.
        GiveOnTutorialEnd(TutorialCompleted, "UnlockableItems", PageKey("journal"), PageKey("home"), PageKey("album"), PageKey("lifelist"),
            PageKey("inventory"), PageKey("store"), PageKey("credits"), PageKey("missions"), StarterCaps);
    }

    // Appends to a milestone's reward list (UnlockableItems or DiscoverableItems), keeping what other parts put there.
    static void GiveOnTutorialEnd(Milestone milestone, string field, params UnlockableItem[] items)
    {
        // Reads the current array, treating null as empty, copies it into a list and writes back a
        // new array with the items appended. Nothing is removed or checked for repeats: an item
        // passed twice is listed twice.
        var list = new List<UnlockableItem>((UnlockableItem[])Get(milestone, field) ?? new UnlockableItem[0]);
        list.AddRange(items);
        Set(milestone, field, list.ToArray());
    }

    void BuildJournalInventory()
    {
        InventoryMenu = Add<Menu_Inventory>("Menu_Inventory", UI.transform);
        var filters = Obj("Filters", InventoryMenu.transform).transform;
        // Six filter tabs, each a Button with the shared ButtonStates look and a
        // FilterInventoryTab set to one item class; MenuKey items get a filter tab of their own.
        foreach (var (name, itemClass) in new[] { ("Filter_All", UnlockableItemClass.All), ("Filter_Cameras", UnlockableItemClass.Camera),
            ("Filter_Lenses", UnlockableItemClass.Lens), ("Filter_Consumables", UnlockableItemClass.Consumable),
            ("Filter_Guides", UnlockableItemClass.FieldGuide), ("Filter_Keys", UnlockableItemClass.MenuKey) })
        {
            var tab = Obj(name, filters);
            tab.AddComponent<Button>();
            ButtonStates(tab);
            Set(tab.AddComponent<FilterInventoryTab>(), "targetClass", itemClass);
        }
        Set(InventoryMenu, "filterButtonsParent", filters);
        Set(InventoryMenu, "m_list", JournalList("ItemList", InventoryMenu.transform));
        // Item rows come from InventoryRow, so each is named Item_ plus its displayed name without
        // spaces.
        Set(InventoryMenu, "buttonPrefab", InventoryRow<Button_Inventory>("ItemRow", "Item_"));

        var detail = Add<View_InventoryDetailAndGetter>("ItemDetail", InventoryMenu.transform);
        Set(detail, "_name", JournalText("ItemName", detail.transform));
        Set(detail, "image", Add<Image>("ItemPicture", detail.transform));
        Set(detail, "description", JournalText("ItemDescription", detail.transform));
        // No target is passed, so the get button has no persisted click listener from here.
        Set(detail, "getButton", JournalButton("GetItem", detail.transform));
        Set(InventoryMenu, "_InventoryDetail", detail);

        Set(InventoryMenu, "attributeDisplay", JournalList("Attributes", InventoryMenu.transform));
        var attribute = Prefab("AttributeRow").AddComponent<View_Atribute>();
        Set(attribute, "t_title", JournalText("AttributeName", attribute.transform));
        Set(attribute, "t_desc", JournalText("AttributeText", attribute.transform));
        Set(InventoryMenu, "AttributePrefab", attribute);
        Set(InventoryMenu, "SkinsArea", JournalList("Skins", InventoryMenu.transform));
        // InventoryRow's constraint means View_Unlockable is a Button_Inventory. Skin rows are
        // therefore built the same way as item rows, named Skin_ plus the skin's name.
        Set(InventoryMenu, "view_UnlockableForSkin", InventoryRow<View_Unlockable>("SkinRow", "Skin_"));
        AddJournalTab("Inventory", InventoryMenu, PageKey("inventory"));

        // Skins of the Tele Lens: the forest one comes with the starter gift, the gold one with a premium bundle.
        ForestSkin = JournalSkin("lens_tele_forest", "Tele Lens Forest");
        // Listing the skin under the Tele Lens and giving it on tutorial completion are separate
        // steps. The first ties it to the lens, the second puts it among the milestone's unlocks.
        TeleLensItem.skins.Add(ForestSkin);
        GiveOnTutorialEnd(TutorialCompleted, "UnlockableItems", ForestSkin);
        TeleLensItem.DefaultDescription = "Reaches birds far away.";
        TeleLensItem.attributes.Add(Asset<UnlockableItemDescriptor>("Reach", ("attributeName", "Reach"), ("attributeDesc", "Sees birds up to 60 m away.")));
        TeleLensItem.attributes.Add(Asset<UnlockableItemDescriptor>("Zoom", ("attributeName", "Zoom"), ("attributeDesc", "2x to 8x.")));
        ProCameraItem.DefaultDescription = "A faster camera with a mixed zoom.";
        // Named Zoom Mix as an asset so it stays apart from the Tele Lens's Zoom descriptor, while
        // both show the attribute name Zoom.
        ProCameraItem.attributes.Add(Asset<UnlockableItemDescriptor>("Zoom Mix", ("attributeName", "Zoom"), ("attributeDesc", "Optical and digital.")));
    }

    UnlockableItem JournalSkin(string id, string name)
    {
        // A cosmetic store item aimed at the Tele Lens prefab through GameplayTarget. It goes
        // through AddToCatalogue so the catalogue is revalidated with it.
        var skin = Asset<UnlockableItem>(name, ("itemID", id), ("DisplayName", name), ("GameplayTarget", TeleLensPrefab), ("isStoreItem", true),
            ("isCosmetic", true), ("unlockableItemClass", UnlockableItemClass.Cosmetic));
        AddToCatalogue(skin);
        return skin;
    }

    static T InventoryRow<T>(string name, string prefix) where T : Button_Inventory
    {
        // The Name label child serves twice: the RowName names the row after it, and the
        // View_InventoryItem shows the item name in it.
        var row = JournalRow<T>(name, prefix, "Name");
        var view = row.gameObject.AddComponent<View_InventoryItem>();
        Set(view, "_name", row.GetComponent<RowName>().Label);
        Set(view, "image", Add<Image>("Picture", row.transform));
        Set(row, "itemView", view);
        // The Button is added on the row root and stored in the row's _button field.
        Set(row, "_button", row.gameObject.AddComponent<Button>());
        return row;
    }

    /// <summary>
    /// Builds one UIStateController transition named after its trigger, for one target and one
    /// trigger. Every transition gets the same targetSizeDelta, and one made without a colour has
    /// targetColor as default(Color).
    /// </summary>
    static UIStateController.UIElementTransition Transition(GameObject target, UIStateController.UIEventTrigger trigger,
        UIStateController.TransitionType type, Color color = default) => new UIStateController.UIElementTransition
    {
        name = trigger.ToString(), targetGameObjects = new List<GameObject> { target }, triggers = { trigger }, transitionType = type,
        targetSizeDelta = new Vector2(20, 0), targetColor = color,
    };

    // A button's look (a 120x40 "Graphic" and a "Flash") and the UIStateController that moves it: hover widens the graphic,
    // select tints it yellow, not interactable greys it, a click flashes white.
    static Image ButtonStates(GameObject button)
    {
        var graphic = Add<Image>("Graphic", button.transform);
        graphic.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(120, 40);
        graphic.gameObject.AddComponent<LookEcho>();
        var flash = Add<Image>("Flash", button.transform);
        // The flash starts clear, so it shows nothing until the click transition tints it.
        flash.color = Color.clear;
        flash.gameObject.AddComponent<LookEcho>();
        var states = button.AddComponent<UIStateController>();
        states.transitions.Add(Transition(graphic.gameObject, UIStateController.UIEventTrigger.Hover, UIStateController.TransitionType.Scale));
        states.transitions.Add(Transition(graphic.gameObject, UIStateController.UIEventTrigger.Select, UIStateController.TransitionType.ColorTint, Color.yellow));
        states.transitions.Add(Transition(graphic.gameObject, UIStateController.UIEventTrigger.NonInteractable, UIStateController.TransitionType.ColorTint, Color.gray));
        states.transitions.Add(Transition(flash.gameObject, UIStateController.UIEventTrigger.Clicked, UIStateController.TransitionType.ColorTint, Color.white));
        // The graphic is returned so AddJournalTab can hand its transform to Tab_Journal as the
        // tab graphic.
        return graphic;
    }

    // A page under the journal as a new tab, locked or hidden by its key (for this part and later ones: BuildSocial, BuildExtras).
    public TabHeader AddJournalTab(string title, MenuBase page, MenuKey key)
    {
        // Parents the page under Pages without keeping its world position, so it takes its place
        // in the journal's layout.
        page.transform.SetParent(journalPages, false);
        // Names drop spaces: Life List gives Tab_LifeList, and further down an icon sprite named
        // lifelist-icon.
        var tab = Obj("Tab_" + title.Replace(" ", ""), journalTabBar);
        tab.AddComponent<RectTransform>();
        var header = tab.AddComponent<TabHeader>();
        var tabs = (List<TabGroup.Tab>)Get(JournalTabs, "tabs");
        var button = tab.AddComponent<Button>();
        // The tab's index is the count before this tab joins the list further down, so Home, the
        // first tab added, selects tab 0 and Credits, the fifth, selects tab 4. Adding to tabs
        // before this line would shift every index by one.
        button.onClick.AddPersistentListener(Journal, "SetTabSelected", tabs.Count);
        var graphic = ButtonStates(tab);
        var icon = Add<Image>("Icon", tab.transform);
        icon.sprite = JournalPic(title.Replace(" ", "").ToLowerInvariant() + "-icon");
        icon.gameObject.AddComponent<LookEcho>();
        var look = tab.AddComponent<Tab_Journal>();
        Set(look, "tabGraphic", graphic.transform);
        Set(look, "icon", icon);
        Set(look, "tabTitle", JournalText("TabTitle", tab.transform, title));
        Set(look, "selectable", button);
        // Pairs the header with its page; its position in this list is the index the button above
        // passes to SetTabSelected.
        tabs.Add(new TabGroup.Tab { Header = header, Menu = page });
        ((SerializedDictionary<MenuKey, TabHeader>)Get(Journal, "keysToTabs"))[key] = header;
        return header;
    }
}

// The renderer's stand-in for one graphic: a line when what it shows (its sprite, colour or size) has changed and settled.
public class LookEcho : MonoBehaviour
{
    /// <summary>
    /// shown is the last description printed (or the starting one), seen is the previous frame's,
    /// and still counts how many frames in a row have matched seen.
    /// </summary>
    string shown, seen;
    int still;

    static string ColorName(Color c)
    {
        // Colours are matched by their ToString text, which prints components to a few decimals,
        // so a colour within rounding of a named one takes its name. Any other colour prints as
        // its RGBA text.
        foreach (var (name, named) in new[] { ("white", Color.white), ("grey", Color.gray), ("black", Color.black), ("yellow", Color.yellow), ("clear", Color.clear) })
        {
            if (c.ToString() == named.ToString()) return name;
        }
        return c.ToString();
    }

    string Describe()
    {
        // For an Image with no sprite and a white colour on a 120x40 RectTransform this gives
        // "white, size 120x40"; a sprite, when present, is listed first by name.
        var parts = new List<string>();
        var image = GetComponent<Image>();
        if (image != null && image.sprite != null) parts.Add(image.sprite.name);
        var graphic = GetComponent<Graphic>();
        if (graphic != null) parts.Add(ColorName(graphic.color));
        if (transform is RectTransform rect) parts.Add($"size {rect.sizeDelta.x:0}x{rect.sizeDelta.y:0}");
        return string.Join(", ", parts);
    }

    void OnEnable()
    {
        // Only the first enable sets the baseline, so the starting look is never printed.
        // Disabling and re-enabling keeps the last printed look as the reference.
        shown ??= Describe();
    }

    // Settled: the same for ten frames, so a tween's overshoot is not reported.
    void LateUpdate()
    {
        string now = Describe();
        // Any change resets still to 0 and each matching frame adds one. The line prints when
        // still reaches exactly 10, so one change yields one line even though still keeps
        // counting; settling back on the shown look prints nothing.
        still = now == seen ? still + 1 : 0;
        seen = now;
        if (still == 10 && now != shown)
        {
            // The line names the object by its parent and its own name, in the form [look]
            // Tab_Home/Graphic followed by the description.
            ConsoleInput.Output($"[look] {transform.parent?.name}/{name}: {now}");
            shown = now;
        }
    }
}

// The player reads a list row by its label (or its place in the list); the console names the row after it so a typed line can reach it.
public class RowName : MonoBehaviour
{
    public string Prefix;
    public TMP_Text Label;

    void LateUpdate()
    {
        // Rebuilt every frame, so the name follows the label as its text changes. Spaces are
        // stripped; with no label the 1-based sibling index is used, so the third child under
        // prefix Photo_ is named Photo_3. An empty label text leaves just the prefix.
        name = Prefix + (Label != null ? Label.text.Replace(" ", "") : (transform.GetSiblingIndex() + 1).ToString());
    }
}

// The speakers' stand-in for one audio source: a line when it starts to sound.
public class AudioEcho : MonoBehaviour
{
    public string Label;
    bool playing;

    void LateUpdate()
    {
        // Needs an AudioSource on the same object; JournalBirdView adds one before this component.
        bool now = GetComponent<AudioSource>().isPlaying;
        // Prints only on the frame the source goes from silent to playing, so one long call prints
        // once.
        if (now && !playing) ConsoleInput.Output($"[{Label}] plays");
        playing = now;
    }
}

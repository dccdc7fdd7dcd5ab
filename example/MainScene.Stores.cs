// The stores: InGameStore; the bottle-cap store page (Menu_Store, a list of Button_Store rows per item class, the caps
// count); the journal's detail view (Menu_Journal_DetailView with View_Unlockable_Store and the premium detail button);
// the premium store page (Menu_Store_Premium with Button_PremiumStore rows and the restore button) and
// InAppPurchasesManager with its IAP_Unlockable bundles. The tutorial-completed milestone shows the store items.
using System.Collections.Generic;
using AYellowpaper.SerializedCollections;
using UnityEngine;
using UnityEngine.UI;
using static Editor;

public partial class MainScene
{
    public InGameStore CapStore;
    public Menu_Store StoreMenu;
    public Menu_Store_Premium PremiumMenu;
    public Menu_Journal_DetailView DetailView;
    public InAppPurchasesManager Purchases;
    /// <summary>
    /// The two bundles sold for real money through Purchases; priority is 1 for GoldPack and 5 for
    /// ExplorerPack.
    /// </summary>
    public IAP_Unlockable GoldPack, ExplorerPack;
    public UnlockableItem BirdSeed, GoldSkin;
    public MenuKey PremiumPass;

    /// <summary>
    /// Build calls this after BuildJournal, whose journal object and tabs it uses, and before
    /// BuildTutorialTargets, which needs StoreMenu and BirdSeed to exist.
    /// </summary>
    partial void BuildStores()
    {
        CapStore = Add<InGameStore>("InGameStore", Managers.transform);
        // A consumable store item costing 15 bottle caps, with maxAmmount 5.
        BirdSeed = Asset<UnlockableItem>("Bird Seed", ("itemID", "bird_seed"), ("DisplayName", "Bird Seed"), ("DefaultDescription", "Scatter it and birds come closer."),
            ("isStoreItem", true), ("isConsumable", true), ("SoftCurrencyPrice", 15), ("maxAmmount", 5), ("unlockableItemClass", UnlockableItemClass.Consumable));
        AddToCatalogue(BirdSeed);
        // The premium page's key is sold for 40 caps like any other store item, and the same key
        // opens the Premium tab at the end of this method.
        PremiumPass = PageKey("premium");
        PremiumPass.DisplayName = "Premium Pass";
        PremiumPass.DefaultDescription = "Opens the premium store.";
        PremiumPass.isStoreItem = true;
        PremiumPass.SoftCurrencyPrice = 40;
        // PremiumPass is listed with the catalogue items here, so the page key is handed out
        // together with them when the tutorial ends.
        GiveOnTutorialEnd(TutorialCompleted, "DiscoverableItems", ProCameraItem, TeleLensItem, NaturalistGuide, BirdSeed, PremiumPass);

        // The detail view holds two children, one for a store item and one for a premium bundle;
        // both are made inactive at build time.
        DetailView = Add<Menu_Journal_DetailView>("Menu_Journal_DetailView", Journal.transform);
        var storeDetail = Add<View_Unlockable_Store>("StoreDetail", DetailView.transform);
        Set(storeDetail, "_name", JournalText("DetailName", storeDetail.transform));
        Set(storeDetail, "image", Add<Image>("DetailPicture", storeDetail.transform));
        Set(storeDetail, "description", JournalText("DetailDescription", storeDetail.transform));
        Set(storeDetail, "price", JournalText("DetailPrice", storeDetail.transform));
        Set(storeDetail, "buyButton", JournalButton("Buy", storeDetail.transform));
        storeDetail.gameObject.SetActive(false);
        var premiumDetail = Add<Button_PremiumStore>("PremiumDetail", DetailView.transform);
        BundleTexts(premiumDetail, "Premium");
        // The confirm button calls HandlePurchaseItem on this same premium detail.
        Set(premiumDetail, "buyButton", JournalButton("ConfirmPurchase", premiumDetail.transform, premiumDetail, "HandlePurchaseItem"));
        premiumDetail.gameObject.SetActive(false);
        Set(DetailView, "view_Unlockable_Store", storeDetail);
        Set(DetailView, "view_PremiumButton", premiumDetail);
        Set(DetailView, "tabGroup", JournalTabs);

        StoreMenu = Add<Menu_Store>("Menu_Store", UI.transform);
        // This one row is used as the prefab for all six item classes below.
        var row = JournalRow<Button_Store>("StoreRow", "Store_", "StoreItemName");
        Set(row, "displayName", row.GetComponent<RowName>().Label);
        Set(row, "displayPrice", JournalText("StorePrice", row.transform));
        Set(row, "m_displayImage", Add<Image>("StorePicture", row.transform));
        Set(row, "m_BottlecapIcon", Add<Image>("CapIcon", row.transform));
        Set(row, "m_ButtonPurchase", row.gameObject.AddComponent<Button>());
        var lists = new SerializedDictionary<UnlockableItemClass, UIList>();
        var prefabs = new SerializedDictionary<UnlockableItemClass, GameObject>();
        // Each class gets its own list, named from the enum value; for example
        // UnlockableItemClass.Lens gives "StoreLensList". Reward is not among them.
        foreach (var itemClass in new[] { UnlockableItemClass.Camera, UnlockableItemClass.Lens, UnlockableItemClass.Consumable,
            UnlockableItemClass.FieldGuide, UnlockableItemClass.Cosmetic, UnlockableItemClass.MenuKey })
        {
            lists[itemClass] = JournalList("Store" + itemClass + "List", StoreMenu.transform);
            prefabs[itemClass] = row.gameObject;
        }
        Set(StoreMenu, "storeLists", lists);
        Set(StoreMenu, "buttonPrefabs", prefabs);
        // The store page and the detail view are given the same storeDetail object.
        Set(StoreMenu, "view_Unlockable", storeDetail);
        Set(StoreMenu, "detailView", DetailView);
        // The caps count is a text under the store page, not under its own view object.
        Set(Add<View_BottleCaps>("StoreCapsView", StoreMenu.transform), "text", JournalText("StoreBottleCaps", StoreMenu.transform));
        // The page answers to the "store" key, which JournalGiven grants and the menu tutorial
        // step targets.
        AddJournalTab("Store", StoreMenu, PageKey("store"));

        // The gold skin is added to the Tele Lens's skins before GoldPack lists it as a target
        // item.
        GoldSkin = JournalSkin("lens_tele_gold", "Tele Lens Gold");
        TeleLensItem.skins.Add(GoldSkin);
        GoldPack = Asset<IAP_Unlockable>("Gold Pack", ("displayName", "Gold Pack"), ("description", "A gold Tele Lens and a sepia filter."),
            ("SKU", "pack_gold"), ("priority", 1), ("targetItems", new List<UnlockableItem> { GoldSkin, FilterItem }));
        ExplorerPack = Asset<IAP_Unlockable>("Explorer Pack", ("displayName", "Explorer Pack"), ("description", "The naturalist's field guide and a leather strap."),
            ("SKU", "pack_explorer"), ("priority", 5), ("targetItems", new List<UnlockableItem> { NaturalistGuide, StrapItem }));
        Purchases = Add<InAppPurchasesManager>("InAppPurchases", Managers.transform);
        Set(Purchases, "ProductList", new List<IAP_Unlockable> { GoldPack, ExplorerPack });
        // Sends OnValidate after ProductList is set, the message the editor sends when an
        // inspector value changes.
        Engine.Send(Purchases, "OnValidate");

        PremiumMenu = Add<Menu_Store_Premium>("Menu_Store_Premium", UI.transform);
        // The whole bundle row is a Button whose click calls HandlePurchaseItem on the row.
        var bundle = JournalRow<Button_PremiumStore>("BundleRow", "Bundle_", "BundleTitle");
        BundleTexts(bundle, "Bundle");
        var bundleButton = bundle.gameObject.AddComponent<Button>();
        bundleButton.onClick.AddPersistentListener(bundle, "HandlePurchaseItem");
        Set(bundle, "buyButton", bundleButton);
        Set(PremiumMenu, "button", bundle);
        Set(PremiumMenu, "m_list", JournalList("BundleList", PremiumMenu.transform));
        Set(PremiumMenu, "detailView", DetailView);
        // The restore button calls AttemptRestorePurchases on PremiumMenu; the returned button is
        // not kept.
        JournalButton("RestorePurchases", PremiumMenu.transform, PremiumMenu, "AttemptRestorePurchases");
        AddJournalTab("Premium", PremiumMenu, PremiumPass);
    }

    /// <summary>
    /// Rows made by JournalRow carry a RowName, so their label becomes the title. A view without
    /// one gets a new text named from the prefix, for example "PremiumTitle".
    /// </summary>
    static void BundleTexts(Button_PremiumStore view, string prefix)
    {
        var title = view.GetComponent<RowName>()?.Label ?? JournalText(prefix + "Title", view.transform);
        Set(view, "titleText", title);
        Set(view, "descrText", JournalText(prefix + "Text", view.transform));
        Set(view, "priceText", JournalText(prefix + "Price", view.transform));
        Set(view, "bundleImage", Add<Image>(prefix + "Picture", view.transform));
    }
}

/*
 * Inventory menu that lists the local player's unlocked items of the selected class, keeping only
 * store items that are not cosmetic, and shows the first one with its attributes in the detail
 * panel. Filter tabs under filterButtonsParent set the class and rebuild the list, and the list
 * also rebuilds on show and on inventory changes. When a selected item has skins, a coroutine
 * fetches the unlocked ones and fills a skins area with the item followed by those skins. Picking
 * an entry requests that item for the local player. Each lookup returns a Task that a coroutine
 * checks once per frame, so results are read on Unity's main thread.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class Menu_Inventory : MenuBase
{
    [SerializeField] private Button_Inventory buttonPrefab;
    [SerializeField] private UIList m_list;
    [SerializeField] private View_InventoryDetailAndGetter _InventoryDetail;
    [SerializeField] private UIList attributeDisplay;
    [SerializeField] private View_Atribute AttributePrefab;
    /// <summary>
    /// The current filter; its inspector value decides what the list shows until a tab is picked.
    /// </summary>
    [SerializeField] private UnlockableItemClass cachedItemClass;
    [SerializeField] private Transform filterButtonsParent;
    [SerializeField] private UIList SkinsArea;
    [SerializeField] private View_Unlockable view_UnlockableForSkin;
    

    private void Start()
    {
        onShown.AddListener(Setup);

        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnPlayerInventoryChanged.AddListener(Setup);

        // Tabs are wired once, at Start, so tabs added under the parent later are not wired.
        SetupFilterButtons();
    }

    public void Setup()
    {
        // Skips the rebuild while the menu is hidden or inactive; the onShown listener rebuilds it
        // when the menu becomes visible.
        if (!gameObject.activeSelf || IsVisible == false)
        {
            return;
        }

        // Each call starts a new fill, so after quick filter changes several fills may run, and
        // whichever finishes last populates the list.
        StartCoroutine(FillListRoutine());


    }

    IEnumerator FillListRoutine()
    {
        Task<List<UnlockableItem>> asyncTask = InventoryDataManager.Instance.GetItems(cachedItemClass, UnlockStatus.unlocked);

        while (!asyncTask.IsCompleted)
        {
            yield return null;
        }

        List<UnlockableItem> data = asyncTask.Result;

        Debug.Log($"[{GetType()}] Items count for type {cachedItemClass}, {data.Count}", this);

        List<UnlockableItem> dataFiltered = new List<UnlockableItem>();

        foreach (UnlockableItem item in data)
        {
            // Example: a store item that is also cosmetic is dropped, and so is any item that is
            // not a store item.
            if (item.isStoreItem && !item.isCosmetic)
            {
                dataFiltered.Add(item);
            }
            
        }
        
        m_list.PopulateList<UnlockableItem, Button_Inventory>(dataFiltered, buttonPrefab.gameObject, HandleDisplayInventoryItem);

        if (dataFiltered.Count > 0)
        {
            // Selects the first remaining item; when none remain, the detail panel keeps its
            // previous item.
            HandleDisplayInventoryItem(dataFiltered[0]);
        }
    }


    public void HandleDisplayInventoryItem(UnlockableItem item)
    {
        _InventoryDetail.SetData(item);

        // Rebuilds the attribute rows from the item's attributes, and is skipped if
        // attributeDisplay is unassigned.
        attributeDisplay?.PopulateList<UnlockableItemDescriptor, View_Atribute>(item.attributes, AttributePrefab.gameObject);

        // The skins area is hidden first and shown again only by the skins routine, when it finds
        // unlocked skins.
        SkinsArea.gameObject.SetActive(false);
        
        // Items with an empty skins list skip the lookup, so the area stays hidden.
        if (item.skins.Count > 0)
        {
            StartCoroutine(GetSkinsRoutine(item));
        }
    }

    private IEnumerator GetSkinsRoutine(UnlockableItem item)
    {
        Task<List<UnlockableItem>> skinsTask = RuntimeInventoryManager.Instance.GetUnlockedSkinsFor(item);

        List<UnlockableItem> skinsList = new List<UnlockableItem>();
        
        while (!skinsTask.IsCompleted)
        {
            yield return null;
        }
        // Set list to active here, so that there's no flash when there's no related skins
        if (skinsTask.Result.Count > 0)
        {
            // The item goes first, followed by its unlocked skins; for example, two skins give a
            // list of three entries.
            skinsList.Add(item);
            SkinsArea.gameObject.SetActive(true);
        }
        
        // With no unlocked skins, the list is filled empty while the area stays hidden.
        skinsList.AddRange(skinsTask.Result);
        
        SkinsArea.PopulateList<UnlockableItem, View_Unlockable>(skinsList, view_UnlockableForSkin.gameObject,
            GetInventoryItem);

    }

    private void GetInventoryItem(UnlockableItem item)
    {
        // GetItemRoutine waits for the request task to finish and takes no further step after
        // that.
        StartCoroutine(GetItemRoutine(item));
    }

    private IEnumerator GetItemRoutine(UnlockableItem item)
    {
        Task<GameObject> asyncTask = RuntimeInventoryManager.Instance.GetInventoryItem(PlayerDataManager.Instance.GetLocalPlayerRef(), item);

        while (!asyncTask.IsCompleted)
        {
            yield return null;
        }
    }

    [System.Obsolete]
    private void SetSkinForItem(UnlockableItem item, UnlockableItem skin)
    {
        RuntimeInventoryManager.Instance.SetSkinFor(item, skin);
    }
    
    public void FilterItemViewsBy(UnlockableItemClass itemClass)
    {
        cachedItemClass = itemClass;

        // Setup rebuilds only while the menu is visible, so a filter picked while it is hidden
        // applies on the next show.
        Setup();
        
        Debug.Log($"[{GetType()}] Setting filter to {itemClass.ToString()}", this);
    }

    public void SetupFilterButtons()
    {
        for (int i = 0; i < filterButtonsParent.transform.childCount; i++)
        {
            // Children without a FilterInventoryTab are skipped.
            if (filterButtonsParent.GetChild(i).TryGetComponent(out FilterInventoryTab tab))
            {
                tab.onFilterSelected.AddListener(FilterItemViewsBy);
            }
        }
    }
}

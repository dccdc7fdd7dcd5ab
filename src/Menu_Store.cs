/*
 * Fills the per-class store lists with visible items and routes a chosen item's purchase through
 * the detail view to the scene's InGameStore. Showing the menu fills the lists and subscribes to
 * inventory changes and to the store's success and failure events. Hiding unsubscribes, so
 * refreshes and notifications happen only while the menu is shown. Selecting an item opens the
 * detail view with HandlePurchaseItem as its purchase action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AYellowpaper.SerializedCollections;

public class Menu_Store : MenuBase
{

    [SerializeField]
    private Button_Store buttonPrefab;

    [SerializeField]
    private UIList m_list;
    [SerializeField]
    private SerializedDictionary<UnlockableItemClass, UIList> storeLists = new SerializedDictionary<UnlockableItemClass, UIList>();
    [SerializeField]
    private SerializedDictionary<UnlockableItemClass, GameObject> buttonPrefabs = new SerializedDictionary<UnlockableItemClass, GameObject>();

    InGameStore store;

    [SerializeField]
    View_Unlockable_Store view_Unlockable;
    [SerializeField]
    Menu_Journal_DetailView detailView;

    protected override void Awake()
    {
        base.Awake();
        // First InGameStore in the scene; HandleShow and HandleHide use it without a null check.
        store = FindFirstObjectByType<InGameStore>();
    }

    void Start()
    {
        // Setup is added before HandleShow, so on show the first fill starts before the inventory
        // listener is attached.
        onShown.AddListener(Setup);
        onShown.AddListener(HandleShow);
        onHidden.AddListener(HandleHide);
    }

    public void HandleShow()
    {
        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnPlayerInventoryChanged.AddListener(Setup);
        store.OnPurchaseFailed.AddListener(HandlePurchaseFail);
        store.OnItemPurchased.AddListener(HandlePurchaseSuccess);
    }

    void HandlePurchaseSuccess(UnlockableItem item)
    {
        NotificationSystem.Show(new NotificationData()
        {
            Message = $"Purchased: {item.GetDisplayName()}",
            Duration = UIDefaults.Instance.DefaultNotificationDuration,
            NotificationType = NotificationType.NewPurchase,
            NotificationSource = NotificationSource.journal
        });
    }

    public void HandleHide()
    {
        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnPlayerInventoryChanged.RemoveListener(Setup);
        store.OnPurchaseFailed.RemoveListener(HandlePurchaseFail);
        store.OnItemPurchased.RemoveListener(HandlePurchaseSuccess);
    }

    public void Setup()
    {
        if (!gameObject.activeSelf)
            return;
        // Each call starts a separate fill coroutine.
        StartCoroutine(FillStoreRoutine());
    }

    IEnumerator FillStoreRoutine()
    {
        // Classes are filled one after another, each polling its query once per frame until it
        // completes before the next class is queried.
        foreach (var kvp in storeLists)
        {
            var asyncTask = InventoryDataManager.Instance.GetItems(kvp.Key, UnlockStatus.visible);
            while (!asyncTask.IsCompleted)
            {
                yield return null;
            }

            // An empty result leaves that list untouched unless it still shows items from an
            // earlier fill.
            if (asyncTask.Result.Count > 0 || kvp.Value.activeInstances.Count > 0)
            {
                // Needs a prefab under the same class key; a class in storeLists that is missing
                // from buttonPrefabs makes the indexer throw KeyNotFoundException.
                kvp.Value.PopulateList<UnlockableItem, Button_Store>(asyncTask.Result, buttonPrefabs[kvp.Key], SeeObjectDetailView);
            }
        }
    }

    void HandlePurchaseFail()
    {
        // Every failure event is reported with this one message.
        NotificationSystem.Show(new NotificationData("Not enough bottlecaps!", "", UIDefaults.Instance.DefaultNotificationDuration, NotificationType.Normal));
    }

    public void SeeObjectDetailView(UnlockableItem target)
    {
        detailView.ShowStoreDetailView(target, HandlePurchaseItem);
        detailView.Show();
    }

    public void HandlePurchaseItem(UnlockableItem target)
    {
        // Each request is for a quantity of one.
        store.AttemptPurchaseItem(target,1);
    }
}

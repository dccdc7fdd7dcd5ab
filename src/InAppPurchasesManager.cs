/*
 * Connects the game's bundle assets to the Oculus Platform IAP API. Once the save system reports
 * loaded data, it clears every product's ownership, requests prices for all SKUs and, if enabled,
 * reloads the viewer's purchases so owned bundles unlock again. Prices, restored purchases and
 * successful checkouts all end by firing onPricesObtained, so store UI can refresh from one event.
 * Checkout stores the caller's success and failure callbacks until the platform replies. Responses
 * are matched to assets by SKU through a dictionary built from the serialized list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

using Oculus.Platform;
using Oculus.Platform.Models;
using TMPro;
using AYellowpaper.SerializedCollections;

/// <summary>
/// Manages IAP and communication with Oculus
/// </summary>
public class InAppPurchasesManager : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_AvailableItems;
    [SerializeField] private TextMeshProUGUI m_PurchasedItems;

    [SerializeField] private GameObject m_CubePrefab;

    public UnityEvent onPricesObtained;

    [SerializeField]
    private bool _pricesCached = false;

    [SerializeField]
    List<IAP_Unlockable> ProductList = new List<IAP_Unlockable>();
    [SerializeField]
    private SerializedDictionary<string, IAP_Unlockable> allProductsByID = new SerializedDictionary<string, IAP_Unlockable>();

    public static InAppPurchasesManager Instance;

    [SerializeField]
    private bool restorePurchasesOnStart = true;

    private Action action_onPurchaseFail;
    private Action action_onPurchaseSuccess;

    private void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        // Restored bundles unlock into the player's inventory, so they wait for the save to load.
        SaveManager.Instance.OnDataLoaded.AddListener(InitializeProducts);
    }

    private void OnValidate()
    {
        // Rebuilds only when the counts differ, so a SKU edited in place keeps its old key until
        // the list length changes.
        if (ProductList.Count != allProductsByID.Count)
            UpdateDictionary();
    }
    private void InitializeProducts()
    {
        foreach (var product in ProductList)
        {
            // Ownership starts false each session so that only the platform's purchase list can
            // mark bundles owned.
            product.SetOwnership(false);
        }
        GetPrices();

        if (restorePurchasesOnStart)
            RestorePurchases();
    }

    private void UpdateDictionary()
    {
        allProductsByID.Clear();
        foreach (var product in ProductList)
        {
            allProductsByID.TryAdd(product.SKU, product);
            product.SetOwnership(false);
        }
    }
    #region GetProductPrices
    public void GetPrices()
    {
        // When prices are cached, no platform request is made and listeners are notified at once.
        if(!_pricesCached)
        {
            List<string> skus = new List<string>();
            foreach (IAP_Unlockable product in ProductList)
                skus.Add(product.SKU);

            // The request is asynchronous; prices arrive in GetPricesMetaCallback.
            IAP.GetProductsBySKU(skus.ToArray()).OnComplete(GetPricesMetaCallback);
        }
        else
        {
            onPricesObtained.Invoke();
        }
    }
    private void GetPricesMetaCallback(Message<ProductList> msg)
    {
        Debug.Log(msg.IsError);
        if (msg.IsError)
        {
            NotificationSystem.Show(new NotificationData() { Message = $"Error {msg.Data}", NotificationSource = NotificationSource.any });
            return;
        }

        foreach (Product productInfo in msg.GetProductList())
            allProductsByID[productInfo.Sku].SetPrice(productInfo.FormattedPrice);

        onPricesObtained.Invoke();
    }

    public List<IAP_Unlockable> GetAvaliableProducts()
    {
        // Highest priority first, so priorities 0, 5 and 2 give the order 5, 2, 0. Ties keep
        // dictionary order because OrderByDescending is stable.
        return 
            allProductsByID.Values.OrderByDescending(p => p.priority).ToList();
    }
    #endregion

    #region Purchases
    public void RestorePurchases()
    {
        IAP.GetViewerPurchases().OnComplete(GetPurchasesCallback);
    }

    void GetPurchasesCallback(Message<PurchaseList> msg)
    {
        // On error, nothing changes and no event fires.
        if (msg.IsError)
            return;

        EvaluatePurchases(msg);
    }

    void EvaluatePurchases(Message<PurchaseList> msg)
    {
        if(Debug.isDebugBuild)
            NotificationSystem.Show(new NotificationData() { Message = $"Purchases found: {msg.GetPurchaseList().Count}", NotificationSource = NotificationSource.journal, Duration = UIDefaults.Instance.DefaultNotificationDuration, NotificationType = NotificationType.Normal });

        foreach (Purchase purchaseInfo in msg.GetPurchaseList())
            allProductsByID[purchaseInfo.Sku].SetOwnership(true);

        onPricesObtained.Invoke();
    }

    public void AttemptPurchaseItem(IAP_Unlockable target, Action onPurchaseFail, Action OnPurchaseSuccess)
    {
        // Only one pair of callbacks is held. A second checkout started before the first reply
        // replaces the first caller's callbacks.
        IAP.LaunchCheckoutFlow(target.SKU).OnComplete(OnPurchaseCallback);

        this.action_onPurchaseFail = onPurchaseFail;
        this.action_onPurchaseSuccess = OnPurchaseSuccess;
    }
    void OnPurchaseCallback(Message<Purchase> msg)
    {
        if (msg.IsError)
        {
            action_onPurchaseFail.Invoke();
            CleanupCallbacks();
            return;
        }

        // SetOwnership(true) already unlocks and saves; the save below runs after that.
        allProductsByID[msg.Data.Sku].SetOwnership(true);
        SaveManager.Instance.SaveInventoryData();
        action_onPurchaseSuccess.Invoke();
        onPricesObtained.Invoke();

        CleanupCallbacks();
    }
    void CleanupCallbacks()
    {
        // Cleared so that a later reply cannot invoke callbacks from an earlier checkout.
        action_onPurchaseFail = null;
        action_onPurchaseSuccess = null;
    }
    #endregion
}

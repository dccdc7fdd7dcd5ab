/*
 * Lists in-app purchase products and sends purchases through InAppPurchasesManager. On show it
 * subscribes Setup to the price event and requests prices, so the list is rebuilt once prices
 * arrive; hiding removes that subscription. Selecting a product opens the package detail view,
 * whose confirmation calls HandlePurchaseItem. Success or failure closes the detail view and shows
 * a notification, and success also rebuilds the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Menu_Store_Premium : MenuBase
{
    [SerializeField]
    private Button_PremiumStore button;

    [SerializeField]
    private UIList m_list;

    [SerializeField]
    private Menu_Journal_DetailView detailView;

    public void HandlePurchaseItem(IAP_Unlockable target)
    {
        // The failure callback comes before the success callback in this call.
        InAppPurchasesManager.Instance.AttemptPurchaseItem(target, OnPurchaseFail, OnPurchaseSuccess);
    }

    public void ShowDetailedView(IAP_Unlockable target)
    {
        detailView.ShowPackageDetailView(target, HandlePurchaseItem);
    }

    void Start()
    {
        // Setup runs first on show, filling from the products available before the requested
        // prices arrive.
        onShown.AddListener(Setup);
        onShown.AddListener(HandleShow);
        onHidden.AddListener(HandleHide);
    }
    
    void HandleShow()
    {
        // subscribe to the prices obtained event to prevent displaying white/placeholder texts
        InAppPurchasesManager.Instance.onPricesObtained.AddListener(Setup);
        InAppPurchasesManager.Instance.GetPrices();
    }

    void HandleHide()
    {
        InAppPurchasesManager.Instance.onPricesObtained.RemoveListener(Setup);
    }

    void Setup()
    {
        if (!gameObject.activeSelf)
            return;

        StartCoroutine(FillStoreRoutine());
    }

    #region On Send Purchase Callbacks
    public void OnPurchaseSuccess()
    {
        string message = "New items added to inventory!";
        HideAndNotify(message, NotificationType.NewPurchase);
        Setup(); // refresh buttons
    }

    public void OnPurchaseFail()
    {
        string message = "Error with purchase";
        HideAndNotify(message, NotificationType.Error);
    }
    void HideAndNotify(string successMessage, NotificationType type)
    {
        // Both panels are hidden along with the view, so none is left active the next time it
        // opens.
        detailView.HideAllDetailViews();
        detailView.Hide();
        NotificationSystem.Show(new NotificationData()
        {
            Message = successMessage,
            Duration = 5f,
            NotificationType = type,
            NotificationSource = NotificationSource.journal
        });
    }
    #endregion

    IEnumerator FillStoreRoutine()
    {
        // Fills synchronously; the coroutine then only waits one frame.
        m_list.PopulateList<IAP_Unlockable, Button_PremiumStore>(InAppPurchasesManager.Instance.GetAvaliableProducts(), button.gameObject, ShowDetailedView);
        yield return null;
    }

    public void AttemptRestorePurchases()
    {
        NotificationSystem.Show(new NotificationData()
        {
            Message = $"Restoring purchases",
            NotificationSource = NotificationSource.journal,
            Duration = UIDefaults.Instance.DefaultNotificationDuration,
            NotificationType = NotificationType.Normal
        });

        InAppPurchasesManager.Instance.RestorePurchases();
    }
}

/*
 * Hosts the journal's detail panels, one for store items and one for premium packages, showing one
 * panel at a time inside this menu. A tab change in the tab group hides every panel and the menu
 * itself. For packages, the caller's purchase callback is stored and fired at most once when the
 * premium button confirms.
 */
using System.Collections.Generic;
using UnityEngine;

public class Menu_Journal_DetailView : MenuBase
{

    [SerializeField]
    private View_Unlockable_Store view_Unlockable_Store;
    [SerializeField]
    private Button_PremiumStore view_PremiumButton;
    [SerializeField]
    private TabGroup tabGroup;

    [SerializeField]
    private List<GameObject> detailViews = new List<GameObject>();

    System.Action<IAP_Unlockable> storeCallback;
    IAP_Unlockable iapTarget;

    void Start()
    {
        // The two panels are added at Start, so HideAllDetailViews covers them along with any
        // views assigned in the inspector.
        if (view_Unlockable_Store)
        {
            detailViews.Add(view_Unlockable_Store.gameObject);
        }

        if (view_PremiumButton)
        {
            detailViews.Add(view_PremiumButton.gameObject);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Removed first, so repeated enables keep a single listener.
        tabGroup.onTabMenuSelected.RemoveListener(HideViewOnNavigation);
        // Removing first leaves exactly one subscription no matter how often the menu is enabled.
        tabGroup.onTabMenuSelected.AddListener(HideViewOnNavigation);
    }

    private void HideViewOnNavigation(MenuBase selectedMenu)
    {
        HideAllDetailViews();
        Hide();
    }

    public void HideAllDetailViews()
    {
        foreach (var view in detailViews)
        {
            view.SetActive(false);
        }
    }

    public void ShowStoreDetailView(UnlockableItem item, System.Action<UnlockableItem> callback)
    {
        HideAllDetailViews();
        view_Unlockable_Store.SetData(item, callback);
        view_Unlockable_Store.gameObject.SetActive(true);
        Show();
    }

    public void ShowPackageDetailView(IAP_Unlockable target, System.Action<IAP_Unlockable> callback)
    {
        HideAllDetailViews();
        storeCallback = callback;
        iapTarget = target;
        // The button is given ConfirmPurchaseDLC, not the caller's callback, so the purchase goes
        // through the stored callback.
        view_PremiumButton.SetData(target, ConfirmPurchaseDLC);
        view_PremiumButton.gameObject.SetActive(true);
        Show();
    }

    public void ConfirmPurchaseDLC(IAP_Unlockable target)
    {
        if (storeCallback != null)
        {
            // Passes the stored iapTarget, not the argument; clearing the callback makes a second
            // confirmation do nothing until ShowPackageDetailView runs again.
            storeCallback(iapTarget);
            storeCallback = null;
        }
    }
}

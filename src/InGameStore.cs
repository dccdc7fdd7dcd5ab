using UnityEngine;

public class InGameStore : MonoBehaviour
{
    public UnityEngine.Events.UnityEvent<UnlockableItem> OnItemPurchased;
    public UnityEngine.Events.UnityEvent OnPurchaseFailed;

    void Awake()
    {
        // Covers the case where the events were never serialized, for example when the component is
        // added at runtime.
        if (OnItemPurchased == null)
            OnItemPurchased = new UnityEngine.Events.UnityEvent<UnlockableItem>();
        if (OnPurchaseFailed == null)
            OnPurchaseFailed = new UnityEngine.Events.UnityEvent();
    }

    /// <summary>
    /// The charge is the unit price times the quantity: 50 caps with itemQty 3 needs 150.
    /// Consumables are added itemQty times; other items are unlocked.
    /// </summary>
    public bool AttemptPurchaseItem(UnlockableItem item, int itemQty = 1)
    {
        Debug.Log($"[{GetType()}] Purchase attempt {item.DisplayName}", this);
        PlayerInventory inventory = PlayerDataManager.Instance.GetLocalPlayer();

        if (!inventory.HasEnoughCaps(item.SoftCurrencyPrice * itemQty))
        {
            OnPurchaseFailed.Invoke();
            return false;
        }

        inventory.Spend(item.SoftCurrencyPrice * itemQty);

        if (item.isConsumable)
            inventory.AddElementToInventory(item, itemQty); //For Consumables
        else
            item.Unlock(inventory);

        OnItemPurchased.Invoke(item);
        // Saved after both the spend and the grant, so they go into the same save.
        SaveManager.Instance.SaveAllData(inventory.GetDataToSave());

        return true;
    }
}

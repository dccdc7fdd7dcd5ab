/*
 * A purchasable bundle asset that groups unlockable items under one store SKU, holds the formatted
 * price set by the purchase manager and records whether the player owns it. Marking it owned
 * unlocks each target item into the local player's inventory and then saves the inventory.
 */
using UnityEngine;
using Sirenix.Utilities;
using Oculus.Platform;

[CreateAssetMenu(fileName = "IAP_Product", menuName = "Scriptable Objects/In App Purchases/Product", order = 1)]
public class IAP_Unlockable : ScriptableObject
{
    [SerializeField]
    private string displayName = "unset";

    [TextArea(0, 50)]
    [SerializeField]
    private string description = "unset";

    public string SKU;

    [SerializeField]
    private string fallbackPrice = "$9.99";

    [SerializeField]
    private string bundlePrice;

    public System.Collections.Generic.List<UnlockableItem> targetItems;
    public Sprite bundleImage;

    [SerializeField]
    bool ownedByPlayer;
    public bool IsOwned => ownedByPlayer;

    public int priority = 0;

    public void SetPrice(string formattedPrice) => bundlePrice = formattedPrice;
    public void SetOwnership(bool ownedByPlayer)
    {
        // Passing false only clears the flag; items that were already unlocked stay unlocked.
        this.ownedByPlayer = ownedByPlayer;

        if (ownedByPlayer)
            UnlockForPlayer(PlayerDataManager.Instance.GetLocalPlayer());
    }

    public void UnlockForPlayer(PlayerInventory inventory)
    {
        foreach (UnlockableItem item in targetItems)
            item.Unlock(inventory);

        SaveManager.Instance.SaveInventoryData();
    }
    public string GetDescription() => description;
    public string GetDisplayName() => displayName;

    /// <summary>
    /// Until a price is set, or if it is blank, the UI shows "???" instead of an empty string.
    /// </summary>
    public string GetPrice() => bundlePrice.IsNullOrWhitespace() ? "???" : bundlePrice;
}

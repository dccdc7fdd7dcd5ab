/*
 * A store row for an unlockable item: SetData shows the item, its description and either its
 * soft-currency price or Owned, and disables the buy button for owned items. The buy button passes
 * the shown item to the callback given to SetData.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class View_Unlockable_Store : View_InventoryItem
{
    [SerializeField] private TMP_Text description;
    [SerializeField] private TMP_Text price;
    [SerializeField] private Button buyButton;

    private Action<UnlockableItem> buyCallback;

    private void Awake()
    {
        buyButton.onClick.AddListener(HandleBuy);
    }

    public void SetData(UnlockableItem data, Action<UnlockableItem> onBuy)
    {
        buyCallback = onBuy;
        UpdateVisuals(data);
        description.SetText(data.GetDescription());

        bool isOwned = PlayerDataManager.Instance.GetLocalPlayer().DoesPlayerOwnItem(data);
        // A price of 50 reads $50.
        price.SetText(isOwned ? "Owned" : $"${data.SoftCurrencyPrice}");
        buyButton.interactable = !isOwned;
    }

    // Once bought, the item shows as its store row does.
    private void HandleBuy()
    {
        buyCallback?.Invoke(targetItem);
        // Runs after the callback, so the owned check reads whatever state the callback left.
        SetData(targetItem, buyCallback);
    }
}

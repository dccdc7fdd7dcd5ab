/*
 * Store row for an item bought with soft currency. It shows the name, the image, and "$price" or
 * "Owned"; when the local player already owns the item, it hides the bottle cap icon and disables
 * the buy button. Awake makes sure an onPurchase event exists and wires the buy button, either the
 * assigned one or the first in the children, to HandleBuy. HandleBuy passes the item to the
 * callback from SetData. Ownership is checked against the local player on every redraw.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Button_Store : MonoBehaviour, IUIListElement<UnlockableItem>
{
    private UnlockableItem data;

    [SerializeField] private TMP_Text displayName;
    [SerializeField] private TMP_Text displayPrice;
    [SerializeField] private Image m_displayImage;
    [SerializeField] private Image m_BottlecapIcon;
    [SerializeField] private Button m_ButtonPurchase;
    
    public UnityEvent<UnlockableItem> onPurchase;
    private Action<UnlockableItem> buyCallback;
    [SerializeField] private View_InventoryItem view;

    private void Awake()
    {
        // Creates the event when it is null, so other code can add listeners to it without a null
        // check.
        if (onPurchase == null)
        {
            onPurchase = new UnityEvent<UnlockableItem>();
        }

        if (!m_ButtonPurchase)
        {
            m_ButtonPurchase = GetComponentInChildren<Button>();
        }

        if (m_ButtonPurchase)
        {
            m_ButtonPurchase.onClick.AddListener(HandleBuy);
        }
    }

    public void SetData(UnlockableItem data, Action<UnlockableItem> callback = null)
    {
        this.data = data;

        if (view)
        {
            // The item view is updated even when data is null, because this runs before the early
            // return in UpdateVisuals.
            view.UpdateVisuals(data);
        }

        UpdateVisuals();
        
        if (data)
        {
            // A null item keeps the previous callback, but HandleBuy ignores clicks while no item
            // is set.
            buyCallback = callback;
        }
    }

    public void ClearData()
    {
        
    }

    public void UpdateVisuals()
    {
        if (!data)
        {
            return;
        }

        bool isOwned = PlayerDataManager.Instance.GetLocalPlayer().DoesPlayerOwnItem(data);

        if (m_displayImage)
        {
            m_displayImage.sprite = data.SpriteVisual;
        }
        
        displayName?.SetText(data.DisplayName);

        // Example: a price of 150 shows "$150".
        displayPrice?.SetText(isOwned ? "Owned" : $"${data.SoftCurrencyPrice}");

        if (m_BottlecapIcon)
        {
            m_BottlecapIcon.gameObject.SetActive(!isOwned);
        }

        m_ButtonPurchase.interactable = !isOwned;

    }

    public void HandleBuy()
    {
        if (!data)
        {
            return;
        }
        
        // Does nothing if no callback was passed to SetData.
        buyCallback?.Invoke(data);
    }
}

/*
 * Store row for an in-app purchase bundle. It shows the title, the description, the price or
 * "Owned", and the bundle image, and it disables buying once the bundle is owned.
 * HandlePurchaseItem is public so a button can call it, and it passes the bundle to the callback
 * given in SetData.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Button_PremiumStore : MonoBehaviour, IUIListElement<IAP_Unlockable>
{
    private IAP_Unlockable Data;
    [SerializeField] private TMP_Text priceText;
    [SerializeField] private TMP_Text descrText;
    [SerializeField] private TMP_Text titleText;
    [SerializeField] private Image bundleImage;
    [SerializeField] private Button buyButton;
    private Action<IAP_Unlockable> buyCallback;

    public void ClearData()
    {
        Data = null;
        // With Data null, UpdateVisuals writes nothing, so the fields keep their last text.
        UpdateVisuals();
    }

    public void SetData(IAP_Unlockable data, Action<IAP_Unlockable> onClick = null)
    {
        Data = data;

        if (data)
        {
            // The callback is replaced only when a bundle is given; passing null keeps the
            // previous callback.
            buyCallback = onClick;
        }
        
        UpdateVisuals();
    }

    public void UpdateVisuals()
    {
        if (Data != null)
        {
            descrText?.SetText(Data.GetDescription() ?? "");
            titleText?.SetText(Data.GetDisplayName() ?? "");

            // The ternary binds before ??, so an owned bundle shows "Owned" and an unowned one
            // shows its price, or empty text if the price is null.
            priceText?.SetText(Data.IsOwned ? "Owned" : Data.GetPrice() ?? "");

            if (bundleImage != null)
            {
                bundleImage.sprite = Data.bundleImage;
            }
            
            if (buyButton)
            {
                buyButton.interactable = !Data.IsOwned;
            }
        }
    }

    public void HandlePurchaseItem()
    {
        if (Data && buyCallback != null)
        {
            buyCallback(Data);
        }
    }
}

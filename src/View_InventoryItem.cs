/*
 * Shows an unlockable item by passing it to the base display through SetItem and setting its
 * sprite on the image.
 */
using UnityEngine;
using UnityEngine.UI;

public class View_InventoryItem : UnlockableDisplay, IView<UnlockableItem>
{
    [SerializeField] private Image image;

    public void UpdateVisuals(UnlockableItem Data)
    {
        SetItem(Data);
        image.sprite = Data.SpriteVisual;
    }
}

/*
 * List row for an inventory item. SetData stores the item and the click callback, then redraws
 * through the item view. A button click passes the stored item to the callback. ClearData drops
 * both, so later clicks do nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Button_Inventory : MonoBehaviour, IUIListElement<UnlockableItem>
{
    private UnlockableItem data;
    [SerializeField] private View_InventoryItem itemView;
    [SerializeField] private Button _button;
    [SerializeField] private float _offset = 0.02f;
    private Action<UnlockableItem> InputCallback;

    private void Awake()
    {
        // The listener is attached once, in Awake, and the null-conditional skips this when no
        // button is assigned.
        _button?.onClick.AddListener(HandleInput);
    }

    public void SetData(UnlockableItem data, Action<UnlockableItem> onClick = null)
    {
        this.data = data;
        InputCallback = onClick;
        UpdateVisuals();
    }

    public void UpdateVisuals()
    {
        itemView.UpdateVisuals(data);
    }

    private void HandleInput()
    {
        if (data && InputCallback != null)
        {
            InputCallback(data);
        }
    }

    public void ClearData()
    {
        data = null;
        InputCallback = null;
    }
}

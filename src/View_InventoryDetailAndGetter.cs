/*
 * An inventory detail view: SetData fills the base item visuals and the description, and enables
 * the get button as set below. Pressing the button asks the runtime inventory manager to give the
 * shown item to the local player.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class View_InventoryDetailAndGetter : View_InventoryItem
{
    [SerializeField] private TMP_Text description;
    [SerializeField] private Button getButton;

    private void Awake()
    {
        getButton.onClick.AddListener(GetItem);
    }

    public void SetData(UnlockableItem data)
    {
        UpdateVisuals(data);
        description.SetText(data.GetDescription());
        // Only items with a gameplay prefab can be handed to the player.
        getButton.interactable = data.GameplayTarget != null;
    }

    private void GetItem()
    {
        // The call's result is discarded, and nothing here waits for it.
        _ = RuntimeInventoryManager.Instance.GetInventoryItem(PlayerDataManager.Instance.GetLocalPlayerRef(), targetItem);
    }
}

/*
 * Home menu that redraws its views and the daily milestone view when the local player's inventory
 * changes, milestone progress updates, or milestones are created. The progress and creation
 * listeners stay attached from Start on. The inventory listener is removed on hide and added again
 * on show. Showing the menu also calls UpdateViews directly.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class Menu_Home : MenuBase
{
    [SerializeField] private View_DailyMilestones view_DailyMilestones;

    private void Start()
    {
        // All three listeners are attached here; the inventory one is removed on hide and attached
        // again on show.
        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnPlayerInventoryChanged.AddListener(UpdateMilestones);
        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnMilestoneProgressUpdate.AddListener(
            UpdateMilestones);
        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnMilestonesCreated.AddListener(UpdateMilestones);
        
        
        onShown.AddListener(HandleShow);
        onHidden.AddListener(HandleHide);
    }

    public void HandleShow()
    {
        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnPlayerInventoryChanged.RemoveListener(UpdateMilestones);
        // Removing first keeps a single copy of the listener, because Start already added it and a
        // UnityEvent calls a listener once for each time it was added.
        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnPlayerInventoryChanged.AddListener(UpdateMilestones);
        UpdateViews();
    }

    private void UpdateMilestones()
    {
        // Updates that arrive while the menu object is inactive are ignored. HandleShow later
        // refreshes UpdateViews, but not the milestone view.
        if (isActiveAndEnabled)
        {
            UpdateViews();
            view_DailyMilestones.UpdateVisuals();
        }
    }

    public void HandleHide()
    {
        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnPlayerInventoryChanged.RemoveListener(UpdateMilestones);
    }
}

/*
 * Daily milestones menu that redraws its milestone view when shown and, while shown, on each
 * change to the local player's inventory. The inventory listener is added on show and removed on
 * hide, so a hidden menu does not redraw.
 */
using TMPro;
using UnityEngine;

public class Menu_DailyMilestones : MenuBase
{
    [SerializeField] private View_DailyMilestones view_DailyMilestones;

    private void Start()
    {
        onShown.AddListener(Setup);
        // Setup is added before HandleShow, so the first redraw happens before the inventory
        // listener is attached.
        onShown.AddListener(HandleShow);
        onHidden.AddListener(HandleHide);
    }

    public void HandleShow()
    {
        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnPlayerInventoryChanged.AddListener(Setup);
    }
    
    public void HandleHide()
    {
        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnPlayerInventoryChanged.RemoveListener(Setup);
    }
    
    public void Setup()
    {
        view_DailyMilestones.UpdateVisuals();
    }
}

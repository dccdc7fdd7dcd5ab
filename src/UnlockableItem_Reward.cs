using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Stuff you get from gameplay, can be coins, or extra camera shutters
/// </summary>
[CreateAssetMenu(fileName = "Reward",
    menuName = "Birdseed/Unlockable Item Reward"
    ,order = 1)]
public class UnlockableItem_Reward : UnlockableItem
{
    [Space]
    [Header("Rewards")]
    public int bottleCapsAwarded;

    /// <summary>
    /// Replaces the base unlock completely: the reward only grants bottle caps, so it never enters
    /// the inventory and OnUnlockMilestone is ignored.
    /// </summary>
    public override void Unlock(PlayerInventory playerInventory)
    {
        Debug.Log($"[{GetType()}] Unlocked",this);
        playerInventory.AddBottleCaps(bottleCapsAwarded);
    }
}

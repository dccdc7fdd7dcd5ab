/*
 * Asset wrapping one serialized rollable table of unlockable items; GetRandomReward returns
 * whichever item GetWeightedOption picks.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "", menuName = "Scriptable Objects/RewardPool", order = 1)]
public class RewardPool : ScriptableObject
{
    [SerializeField]
    private RollableDictionary<UnlockableItem> rewardPoolValues;

    public UnlockableItem GetRandomReward()
    {
        return rewardPoolValues.GetWeightedOption();
    }
}

/*
 * Unlockable item that carries a RollableDictionary of BirdDefinitions; unlocking runs the base
 * unlock, then passes this guide to BirdManager.ModifyBasePoolProbability.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "FG_", menuName = "ScriptableObjects/Birdseed/Field Guide", order = 1)]
public class FieldGuide : UnlockableItem
{
    public RollableDictionary<BirdDefinition> BirdsInGuide = new RollableDictionary<BirdDefinition>();

    public override void Unlock(PlayerInventory playerInventory)
    {
        base.Unlock(playerInventory);
        BirdManager.Instance.ModifyBasePoolProbability(this);
    }
}

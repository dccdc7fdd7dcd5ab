/*
 * Base for consumable objects, linking each one to the unlockable item it uses up.
 */
using UnityEngine;

public class ConsumableItem : MonoBehaviour
{
    public UnlockableItem unlockableItem;

}

/*
 * Tags a spawned object with its item ID and owning player, so inventory code can map it back.
 */
using Fusion;
using UnityEngine;

public class RuntimeItem : MonoBehaviour
{
    public string itemID;
    public PlayerRef Owner;
}

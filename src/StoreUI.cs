/*
 * Component that only holds an inspector-assigned reference to an in-game store.
 */
using UnityEngine;

public class StoreUI : MonoBehaviour
{
    [SerializeField]
    private InGameStore store;
}

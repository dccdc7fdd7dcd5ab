/*
 * Holds a MenuKey set in the inspector; the class has no behaviour of its own.
 */
using UnityEngine;

public class MenuKeyReference : MonoBehaviour
{
    [SerializeField] private MenuKey unlockMenuKey;
}

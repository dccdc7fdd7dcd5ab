/*
 * Editor-creatable unlockable item that tutorial code compares by reference to identify a menu.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/Menu Key", fileName = "MenuKey_")]
public class MenuKey : UnlockableItem
{
}

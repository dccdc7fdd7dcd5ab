/*
 * Subtype of UnlockableItem that adds no members, giving only a distinct type.
 */
using UnityEngine;

public class UnlockableItem_Display : UnlockableItem
{
}

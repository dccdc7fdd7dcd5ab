/*
 * Empty ScriptableObject type, created as assets from the Reward menu entry.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "", menuName = "Scriptable Objects/Reward", order = 1)]
public class Reward : ScriptableObject
{
}

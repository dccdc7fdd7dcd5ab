/*
 * Empty asset whose identity alone serves as a lookup key.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Key_Findable", menuName = "Scriptable Objects/FindableKey")]
public class FindableKey : ScriptableObject { }

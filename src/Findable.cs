/*
 * Scene marker that keeps itself registered in FindableRegistry under its key while enabled.
 */
using UnityEngine;

public class Findable : MonoBehaviour
{
    [SerializeField] private FindableKey key; // assign in Inspector
    public FindableKey Key => key;

    private void OnEnable() { FindableRegistry.Register(this); }
    private void OnDisable() { FindableRegistry.Unregister(this); }
}

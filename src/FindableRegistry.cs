/*
 * Static map from each key asset to the one enabled Findable holding it, filled by Findable's
 * enable and disable hooks.
 */
using System.Collections.Generic;
using UnityEngine;

public static class FindableRegistry
{
    static readonly Dictionary<FindableKey, Findable> _map = new Dictionary<FindableKey, Findable>();

    /// <summary>
    /// Clears entries left over from a previous play session when the domain is not reloaded.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void ResetOnLoad() { _map.Clear(); }

    public static void Register(Findable findable) {
        if (!findable || !findable.Key) return;
        // A live holder other than this one keeps the key and the newcomer is rejected; a
        // destroyed holder is simply overwritten.
        if (_map.TryGetValue(findable.Key, out var existing) && existing && existing != findable) {

            Debug.LogError($"Duplicate FindableKey '{findable.Key.name}'. Already registered by '{existing.name}', cannot also register '{findable.name}'.", findable);
            return;
        }
        _map[findable.Key] = findable;
    }

    public static void Unregister(Findable findable) {
        if (!findable || !findable.Key) return;
        // Removes only its own entry, so disabling a rejected duplicate leaves the original
        // registered.
        if (_map.TryGetValue(findable.Key, out var cur) && cur == findable) _map.Remove(findable.Key);
    }

    public static Findable Find(FindableKey key) {
        if (!key || !_map.TryGetValue(key, out var f)) return null;
        return f;
    }

    public static bool TryFind(FindableKey key, out Findable found) {
        found = Find(key);
        return found != null;
    }
}

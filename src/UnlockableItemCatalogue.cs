/*
 * Asset listing unlockable items together with an ID-to-item index, so code can look items up by
 * ID.
 */
using UnityEngine;
using System.Collections.Generic;
using AYellowpaper.SerializedCollections;

[CreateAssetMenu(fileName = " Catalogue_",
    menuName = "Scriptable Objects/Unlockables/Unlockables Catalogue")]
public class UnlockableItemCatalogue : ScriptableObject
{
    [SerializeField] public List<UnlockableItem> items = new List<UnlockableItem>();
    [SerializeField] SerializedDictionary<string, UnlockableItem> itemsById = new SerializedDictionary<string, UnlockableItem>();


    void OnValidate()
    {
        // The index is rebuilt only when Unity validates the asset. Null entries are skipped, and
        // for duplicate IDs the first listed item wins.
        itemsById.Clear();

        foreach (var item in items)
        {
            if (item != null && !itemsById.ContainsKey(item.itemID))
            {
                itemsById.Add(item.itemID, item);
            }
        }
    }

    /// <summary>
    /// A missing ID logs an error and returns null.
    /// </summary>
    public UnlockableItem GetItemById(string ItemID)
    {
        if (itemsById.ContainsKey(ItemID))
        {
            return itemsById[ItemID];
        }
        else
        {
            Debug.LogError($"[{GetType()}] Couldn't find item with ID {ItemID}", this);
            return null;
        }
    }
}

/*
 * Pulls unlockable items from saved inventory data. Once SaveManager's OnDataLoaded fires, it
 * passes the catalogue to SaveManager.InitializeItems and waits for that task in a coroutine.
 * GetItems asks SaveManager for records matching a class and status and resolves each record's
 * item id through the catalogue. The static Instance is set in Awake, and Start needs
 * SaveManager.Instance to exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// The `InventoryDataManager` class in C# manages inventory data retrieval and storage for unlockable items based on
/// different criteria.
/// </summary>
public class InventoryDataManager : MonoBehaviour
{
    public static InventoryDataManager Instance;

    [SerializeField] private UnlockableItemCatalogue catalogue;

    private void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Item setup is deferred until save data is loaded, since it runs against the loaded
        // records.
        SaveManager.Instance.OnDataLoaded.AddListener(InitializeItems);
    }

    public UnlockableItem GetUnlockableItemByID(string ItemID)
    {
      return  catalogue.GetItemById(ItemID);
    }


    public void InitializeItems()
    {
        StartCoroutine(InitializeItemsRoutine());
    }
    
    IEnumerator InitializeItemsRoutine()
    {

        Task asyncTask = SaveManager.Instance.InitializeItems(catalogue);

        // Polls the task every frame; the coroutine ends when the task is done, whatever its
        // outcome.
        while (asyncTask.IsCompleted == false)
        {
            yield return null;
        }
        
    }
    
    public async Task<List<UnlockableItem>> GetItems(UnlockableItemClass itemClass = UnlockableItemClass.All,
        UnlockStatus status = UnlockStatus.unlocked)
    {
        List<UnlockableItem> values = new List<UnlockableItem>();

        List<DB_ItemInventory> retrievedItems =
            await SaveManager.Instance.GetItemsTypeAndStatus(itemClass, status);
            
        foreach (DB_ItemInventory item in retrievedItems)
        {
            try
            {
                // Each record's foreign key is looked up in the catalogue; a lookup that throws is
                // logged and that record is skipped.
                values.Add(GetUnlockableItemByID(item.FK_ID_Item));
            }
            catch
            {
                Debug.LogError($"[{GetType()}] Could not find item with id {item} in inventory. Make sure it's referenced in [{GetType()}]", this);
            }
        }

        return values;
    }
}

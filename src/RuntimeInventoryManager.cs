/*
 * Keeps, for each player, a record of the runtime objects spawned for unlocked items, and puts
 * those objects into and out of play. GetInventoryItem returns the recorded object for an item, or
 * spawns one (networked when the prefab carries a NetworkObject) and tags it with a RuntimeItem.
 * For cameras and lenses it swaps the new object into the pose of the equipped one and moves the
 * lens across. PutAway deactivates, despawns or destroys an item's object and drops its record.
 * Movement goes through MoveNetworked, so networked objects are teleported only by their state
 * authority.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using AYellowpaper.SerializedCollections;
using Fusion;
using JetBrains.Annotations;
using UnityEngine;

public class RuntimeInventoryManager : NetworkBehaviour
{
   public static RuntimeInventoryManager Instance {get; private set;}
   
   [SerializeField] private SerializedDictionary<PlayerRef, PlayerRuntimeInventoryList> _inventories = new();

   /// <summary>
   /// Seconds between moving a new camera into place and reattaching the lens to it.
   /// </summary>
   private float bufferTime = 0.25f;
   
   private void Awake()
   {
      // A second instance destroys its own GameObject, so the first one to wake stays the
      // singleton.
      if (Instance != null && Instance != this)
      {
         Destroy(gameObject);
         return;
      }

      Instance = this;
   }
   

   public async Task<GameObject> GetInventoryItem(PlayerRef player, UnlockableItem itemDef)
   {
      // A player's inventory is created on first request, so any PlayerRef is accepted.
      if (!_inventories.TryGetValue(player, out var inventoryDic))
      {
         inventoryDic = new PlayerRuntimeInventoryList();
         _inventories[player] = inventoryDic;
      }
      
      // Unity's null check skips records whose object was destroyed elsewhere, and a fresh object
      // is spawned in that case.
      if (inventoryDic.allItems.TryGetValue(itemDef.itemID, out var existing) &&
          existing != null)
      {
         return existing;
      }
      
      GameObject spawned = null;

      if (itemDef.GameplayTarget != null)
      {
         var gameplayPrefab = itemDef.GameplayTarget;

         if (gameplayPrefab.TryGetComponent<NetworkObject>(out _))
         {
            var runner = FusionUtils.GetGameplayRunner();
            // Spawned at the origin with the player as input authority; the swap logic below
            // places cameras and lenses.
            var networkObj = await runner.SpawnAsync(
               gameplayPrefab,
               Vector3.zero,
               Quaternion.identity,
               player
            );
            spawned = networkObj.gameObject;
         }
         else
         {
            spawned = Instantiate(gameplayPrefab, Vector3.zero, Quaternion.identity);
         }
      }

      // An item without a gameplay prefab returns null and leaves no record.
      if (spawned == null) return null;

      Debug.Log($"[{GetType()}] Spawned: {spawned.transform.name}", spawned);

      if (spawned != null)
      {
         inventoryDic.allItems[itemDef.itemID] = spawned;

         RuntimeItem runtimeItem;
         if (spawned.TryGetComponent(out RuntimeItem itemComponent))
         {
            runtimeItem = itemComponent;
         }
         else
         {
            // Added when the prefab lacks one, so the swap code can map the object back to its
            // UnlockableItem through itemID.
            runtimeItem = spawned.AddComponent<RuntimeItem>();
         }

         runtimeItem.itemID = itemDef.itemID;
         runtimeItem.Owner = player; 
      }

      if (spawned.TryGetComponent<HandheldCamera>(out var handheldCamera))
      {
         Debug.Log($"[{GetType()}] New item is camera, swapping lens", this);
         // The coroutine runs synchronously up to its first wait. A first camera, with none
         // equipped, is therefore recorded as equipped before this method continues, while a
         // replacement is recorded only after the buffer delay.
         StartCoroutine(ReplaceCameraRoutine(player, inventoryDic, spawned, handheldCamera));
      }

      if (spawned.TryGetComponent<CameraModifier_Lens>(out var lens))
      {
         // With both a lens and a camera equipped, the new lens takes the old lens's pose and
         // attachment, and the old lens is then put away by its RuntimeItem ID. Otherwise the new
         // lens is only recorded as equipped.
         if (inventoryDic.equippedLens != null && inventoryDic.equippedCamera != null)
        {
            SwapLenses(inventoryDic.equippedLens, lens, inventoryDic.equippedCamera);
            PutAway(player, InventoryDataManager.Instance.GetUnlockableItemByID(inventoryDic.equippedLens.GetComponent<RuntimeItem>().itemID));
        }
         
        inventoryDic.equippedLens = lens;
      }
   
      return spawned;
   }



    private IEnumerator ReplaceCameraRoutine(PlayerRef player,PlayerRuntimeInventoryList inventoryDic, GameObject spawned, HandheldCamera newCamera)
    {
        if (inventoryDic.equippedCamera && spawned != inventoryDic.equippedCamera)
        {
            var lens = inventoryDic.equippedLens;
            // Detaches the lens before the old camera is put away, so the lens is not despawned or
            // destroyed along with it. A camera without a lens is swapped without one.
            if (lens) lens.ForceDetach();

            // The new camera takes the old camera's world pose before the old one is put away.
            ReplaceObject(inventoryDic.equippedCamera.transform, newCamera.transform);

            var unlockable = InventoryDataManager.Instance.GetUnlockableItemByID(inventoryDic.equippedCamera.GetComponent<RuntimeItem>().itemID);
            PutAway(player, unlockable);

            var rb = lens ? lens.GetComponent<Rigidbody>() : null;
            // The lens stays frozen during the buffer delay, so it cannot fall or drift while
            // detached.
            if (rb)
            {
                rb.isKinematic = true;
                rb.linearVelocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
            }

            newCamera.SetPlayerReference(PlayerDataManager.Instance.GetLocalPlayer());
            // The lens upgrade data is applied right away, before the lens is physically
            // reattached.
            if (lens) newCamera.ApplyLensUpgrade(lens.lensUpgrade.cameraModifierData);

            yield return new WaitForSeconds(bufferTime);

            //reattach now (still kinematic)
            if (lens) lens.ForceAttach(newCamera.GetLensAttachmentPoint());

            if (rb) rb.isKinematic = false;
        }

        // Set whether or not a swap happened.
        inventoryDic.equippedCamera = newCamera;
    }

   private void SwapLenses(CameraModifier_Lens oldlens, CameraModifier_Lens newlens, HandheldCamera handheldCamera)
   {
        // The new lens is first moved to the old lens's pose; the old lens is then detached and
        // the new one attached to the camera's lens point.
        ReplaceObject(oldlens.transform, newlens.transform);
        oldlens.ForceDetach();
        newlens.ForceAttach(handheldCamera.GetLensAttachmentPoint());
   }
    private IEnumerator TransferLens(CameraModifier_Lens lens, HandheldCamera oldCam, HandheldCamera newCam)
    {
        if (!lens || !newCam)
        {
            Debug.Log($"[{GetType()}] No lens or camera", this);
        
            yield break;
        }

        // Physics and colliders stay off for the whole move, so the lens cannot collide or fall.
        // Each wait loop gives up after about 0.3 seconds of frame time.
        var rb = lens.GetComponent<Rigidbody>();
        var cols = lens.GetComponentsInChildren<Collider>(true);

        if (rb)
        {
            rb.isKinematic = true;
            rb.linearVelocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
        }
        
        foreach (var c in cols) c.enabled = false;

        lens.ForceDetach();

        float t = 0.3f;
        // Waits until the detach has taken effect and the lens is no longer selected, or until
        // time runs out.
        while (t > 0f && lens.IsSelected)
        {
            t -= Time.deltaTime;
            yield return null;
        }

        yield return null;

        var tgt = newCam.GetLensAttachmentPoint();
        
        MoveNetworked(lens.gameObject, tgt.position, tgt.rotation);
        
        // Pushes the teleported transform to the physics scene, so the attach sees the new
        // position in the same frame.
        Physics.SyncTransforms();
        
        lens.ForceAttach(tgt); 
        
        t = 0.3f;
        while (t > 0f && !lens.IsSelected)
        {
            t -= Time.deltaTime;
            yield return null;
        }
        
        // Colliders come back only after a physics step has run with the lens in place.
        yield return new WaitForFixedUpdate();
        foreach (var c in cols) c.enabled = true;

        if (rb) rb.isKinematic = false;
    }
    
   private static void ReplaceObject(Transform sourceObject, Transform targetObject)
   {
      // Only the target moves; the source object keeps its pose.
      sourceObject.GetPositionAndRotation(out var sourcePosition, out var sourceRotation);

      MoveNetworked(targetObject.gameObject, sourcePosition, sourceRotation);
   }
   
   public void PutAway(PlayerRef player, UnlockableItem itemDef, bool pooled = false)
   {
      if (!_inventories.TryGetValue(player, out var inventoryDic))
         return;

      if (!inventoryDic.allItems.TryGetValue(itemDef.itemID, out var existing) ||
          existing == null)
         return;

      // A pooled object is only deactivated, but its record is still removed below, so a later
      // GetInventoryItem spawns a new object.
      if (pooled)
      {
         existing.SetActive(false);
      }
      else if (existing.TryGetComponent<NetworkObject>(out var no) &&
               Runner != null)
      {
         // Runner is this behaviour's own runner. Despawning therefore needs the manager to be
         // spawned on the network; otherwise the object is destroyed locally.
         Runner.Despawn(no);
      }
      else
      {
         Destroy(existing);
      }

      inventoryDic.allItems.Remove(itemDef.itemID);
   }


    /// <summary>
    /// Moves a scene object in networked mode.
    /// </summary>
    private static void MoveNetworked(GameObject go, Vector3 pos, Quaternion rot)
    {
        if (!go) return;

        var no = go.GetComponent<NetworkObject>();
        var nt = go.GetComponent<NetworkTransform>();

        // Objects without both Fusion components are moved directly on their transform.
        if (!no || !nt)
        {
            go.transform.SetPositionAndRotation(pos, rot);
            return;
        }

        if (no.HasStateAuthority)
        {
            // Teleport sets the networked pose without interpolating from the old one.
            nt.Teleport(pos, rot);
        }
        else
        {
            // Without state authority the object is not moved, and only a warning is logged.
            Debug.LogWarning($"Tried to move {go.name} without StateAuthority; request authority or RPC to authority.");
        }
    }

    public async Task<List<UnlockableItem>> GetUnlockedSkinsFor(UnlockableItem item)
    {
       // Awaited, so owned items are read only after this save-data call completes.
       await SaveManager.Instance.GetBirdPoolDate();

        var unlockedItems = PlayerDataManager.Instance.GetLocalPlayer().GetOwnedItems();

        List<UnlockableItem> unlockedSkins = new List<UnlockableItem>();
       
        // Skins keep the order of item.skins.
        foreach (var skin in item.skins)
        {
            if (unlockedItems.Contains(skin))
            {
                unlockedSkins.Add(skin);
            }
        }
        
        return unlockedSkins;
    }

    // Handing out the skin swaps it in for the item's equipped object, as GetInventoryItem does for cameras and lenses.
    public void SetSkinFor(UnlockableItem item, UnlockableItem skin)
    {
        // Only skin is passed on. The task is discarded, so callers do not wait for the spawn.
        _ = GetInventoryItem(PlayerDataManager.Instance.GetLocalPlayerRef(), skin);
    }
}

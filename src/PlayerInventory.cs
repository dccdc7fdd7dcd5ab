/*
 * Holds one player's runtime data (currency, owned and visible items, consumable counts, photos,
 * bird lifelist) and changes it through methods that raise events on the PlayerCallbackManager of
 * the same GameObject. LoadPlayerData has to run before most calls, since nearly every method
 * reads playerData. It also resets the shot count and fires the load, inventory and milestone
 * events. Milestone tracking keeps the cleanup delegates returned by Milestone.Initialize and runs
 * them before tracking a new set. Photos pass through TakePictureIfAble for shot counting and
 * HandleNewPhoto for album and lifelist updates, and SavePlayerData hands the whole data object to
 * SaveManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AYellowpaper.SerializedCollections;
using Fusion;
using UnityEngine;


[Serializable]
public class PlayerInventory : NetworkBehaviour
{
    [Header("Data")]
    
    string oculusPlayerID = "";
    /// <summary>
    /// Null until LoadPlayerData; only GetBottleCaps and GetHardCurrency check for that.
    /// </summary>
    [SerializeField] PlayerRuntimeData playerData;
    /// <summary>
    /// Cleanup delegates returned by Milestone.Initialize; TrackMilestones invokes and clears them
    /// all before tracking a new list.
    /// </summary>
    [SerializeField] List<System.Action> actions = new List<System.Action>();
    /// <summary>
    /// Each cleanup delegate here runs once, when HandleMilestoneCompleted sees its condition, and
    /// is then removed.
    /// </summary>
    [SerializeField] SerializedDictionary<MilestoneCondition, System.Action> actionConditions =
        new SerializedDictionary<MilestoneCondition, System.Action>();
    [SerializeField] PlayerCallbackManager m_CallbackManager;
    
    /// <summary>
    /// When true, TakePictureIfAble succeeds without spending a shot.
    /// </summary>
    [SerializeField]
    [Tooltip("If On photos always work")]
    bool photosAreFree = false;
    

    void Awake()
    {
        
        // Every event-raising method uses this reference, so a PlayerCallbackManager must sit on
        // the same GameObject.
        m_CallbackManager = gameObject.GetComponent<PlayerCallbackManager>();
        
    }

    [SerializeField] HandheldCamera currentActiveCamera; 
    public HandheldCamera GetActiveCamera()
    {
        if (currentActiveCamera != null)
        {
            return currentActiveCamera;
        }

        return null;
    }
   

    

    public string GetPlayerID()
    {
        return oculusPlayerID;
    }

    public PlayerCallbackManager GetCallbackManager()
    {
        return m_CallbackManager;
    }

    #region Inventory Functions

   

    public void TriggerInventoryUpdate()
    {
        m_CallbackManager.OnPlayerInventoryChanged.Invoke();
    }

    public void HandleMilestoneCompleted(MilestoneCondition condition)
    {
        if(actionConditions.ContainsKey(condition))
        {
            // The entry is removed after invoking, so completing the same condition again does
            // nothing.
            Action cleanup = actionConditions[condition];
            Debug.Log($"[{GetType()}] Cleaning up stashed action {cleanup}",this);
            cleanup.Invoke();
            actionConditions.Remove(condition);
        }
    }
 
    /// <summary>
    /// A consumable's count starts at 0 if absent, then quantity is added and clamped to
    /// 0..maxAmmount; with count 2, quantity 3 and maxAmmount 4 the result is 4. The item goes into
    /// OwnedItems once, and the change event fires on every call.
    /// </summary>
    public void AddElementToInventory(UnlockableItem element, int quantity = 1)
    {
        if (element.isConsumable)
        {
            if (!playerData.Consumables.ContainsKey(element.itemID))
            {
                playerData.Consumables.Add(element.itemID,0);
            }
            int amount = playerData.Consumables[element.itemID] ;
            amount = Mathf.Clamp(amount+quantity,0,element.maxAmmount);
            playerData.Consumables[element.itemID] = amount;
        }
        if (!Contains(element))
            playerData.OwnedItems.Add(element);

        m_CallbackManager.OnPlayerInventoryChanged.Invoke();
    }
    
    [Obsolete]
    public void AddDailyMilestone(Milestone milestone)
    {
       playerData.TrackDailyMilestone(milestone,milestone.MilestoneCondition.Initialize(m_CallbackManager,milestone));
       
       m_CallbackManager.OnMilestoneProgressUpdate.Invoke();
    }
    
    [Obsolete]
    public void CompleteDailyMilestone(Milestone milestone)
    {
        playerData.RemoveDailyMilestone(milestone);
        
        m_CallbackManager.OnMilestoneProgressUpdate.Invoke();
    }

    /// <summary>
    /// A consumable that is already visible returns at once, so it cannot be hidden here. Showing
    /// adds the item only if it is neither visible nor owned, hiding removes it if present, and the
    /// event fires only on an actual change.
    /// </summary>
    public void SetElementVisible(UnlockableItem item, bool visible = true)
    {
        if (item.isConsumable)
        {   if(playerData.VisbleItems.Contains(item))
                return;
            
       
        }
        if (visible)
        {
            if (!playerData.VisbleItems.Contains(item) && !playerData.OwnedItems.Contains(item))
            {
                playerData.VisbleItems.Add(item);
                m_CallbackManager.OnPlayerInventoryChanged.Invoke();
            }
        }
        else
        {
            if (playerData.VisbleItems.Contains(item))
            {
                playerData.VisbleItems.Remove(item);
                m_CallbackManager.OnPlayerInventoryChanged.Invoke();
            }
        }


        
    }

    /// <summary>
    /// Clears only the visible and owned lists; bottle caps, consumable counts, photos and bird
    /// data stay.
    /// </summary>
    public void ResetInventory()
    {
        playerData.VisbleItems.Clear();
        playerData.OwnedItems.Clear();
        
        m_CallbackManager.OnPlayerInventoryChanged.Invoke();
        m_CallbackManager.OnMilestoneProgressUpdate.Invoke();
    }

    public void LoadPlayerData(PlayerRuntimeData data)
    {
        // The ID comes from FriendManager, not from the loaded data.
        oculusPlayerID = FriendManager.Instance.PlatformID;
        playerData = data;
        

        // Overwrites whatever shot count the loaded data held with the ScoreManager default.
        playerData.cameraShotsLeft = ScoreManager.Instance.GetDefaultMaxPhotos();

        m_CallbackManager.OnPlayerDataLoaded.Invoke();
        m_CallbackManager.OnPlayerInventoryChanged.Invoke();
        m_CallbackManager.OnMilestoneProgressUpdate.Invoke();
    }

    [Obsolete]
    public void StartTrackingDailyMilestones()
    {
        TrackMilestones(MilestoneManager.Instance.GenerateNewDailyMilestones(3));
    }
    
    /// <summary>
    /// Milestones whose Initialize returns null are still set up but get no cleanup entry.
    /// </summary>
    public void TrackMilestones(List<Milestone> milestones)
    {
        if (actions.Count != 0)
        {
            Debug.Log($"[{GetType()}] Doing a cleanup",this);
            foreach (var action in actions)
            {
                action.Invoke();
            }
            
            actions.Clear();
        }
        
        
        foreach (var milestone in milestones)
        {
            var action = milestone.Initialize(this);
            if (action != null)
            {
                actions.Add(action);
            }
        }


        // MonoBehaviour.Invoke delays OnMilestonesCreated by 0.01 seconds, so listeners run after
        // this method has returned; the count logged next is of cleanup delegates, not of
        // milestones.
        Invoke(nameof(TriggerDelayedMilestoneRead), 0.01f);
       
        Debug.Log($"[{GetType()}] Milestones active: {actions.Count}",this);
    }

    void TriggerDelayedMilestoneRead()
    {
        GetCallbackManager().OnMilestonesCreated.Invoke();
    }

    #endregion

    #region Setters

    public void SavePlayerData()
    {
        SaveManager.Instance.SaveAllData(playerData);
    }

    public bool HasEnoughCaps(int value)
    {
     // Uses >=, so a balance exactly equal to the value passes.
     return    playerData.BottleCaps >= value;
    }
    
    /// <summary>
    /// Raises the change event with old and new balances, then shows a notification; a negative
    /// amount lowers the balance.
    /// </summary>
    public void AddBottleCaps(int amount)
    {
        int old = playerData.BottleCaps;
        playerData.BottleCaps += amount;
        m_CallbackManager.OnBottleCapsUpdated.Invoke(old,playerData.BottleCaps);
        
        NotificationSystem.Show(new NotificationData()
        {
            Message = $" {amount} Bottlecaps Earned!",
            NotificationType = NotificationType.BottleCaps,
            Duration = UIDefaults.Instance.DefaultNotificationDuration,
            NotificationSource = NotificationSource.camera
        });
    }

    public bool DoesPlayerOwnItem(UnlockableItem item)
    {
       return playerData.OwnedItems.Contains(item);
    }

    /// <summary>
    /// Ownership is checked first, so an unowned item returns 0 even if a consumable count exists;
    /// an owned consumable returns its count and any other owned item returns 1.
    /// </summary>
    public int GetAmountFor(UnlockableItem item)
    {
        if(!DoesPlayerOwnItem(item))
            return 0;
        
        if (playerData.Consumables.ContainsKey(item.itemID))
        {
            return playerData.Consumables[item.itemID];
        }

        return 1;
    }

    /// <summary>
    /// Matches by itemID string rather than by item reference.
    /// </summary>
    public bool DoesPlayerOwnItemByID(string unlockableItemID)
    {
        foreach (var ownedItem in playerData.OwnedItems)
        {
            if (unlockableItemID.Equals(ownedItem.itemID))
            {
                return true;
            }
        }

        return false;
    }

    public bool CanPlayerSeeByID(string unlockableItemID)
    {
        foreach (var ownedItem in playerData.VisbleItems)
        {
            if (unlockableItemID.Equals(ownedItem.itemID))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Does no balance check; HasEnoughCaps is the separate test, and without it the balance can
    /// drop below zero.
    /// </summary>
    public void Spend(int storePrice)
    {
        int old = playerData.BottleCaps;
        playerData.BottleCaps = playerData.BottleCaps - storePrice;
        m_CallbackManager.OnBottleCapsUpdated.Invoke(old,playerData.BottleCaps);
    }

    
    #endregion
    #region Getters

    public int GetBottleCaps()
    {
        if (playerData == null)
        {
            return 0;
        }
        return playerData.BottleCaps;
    }

    public int GetHardCurrency()
    {
        if (playerData == null)
        {
            return 0;
        }
        return playerData.RainbowCaps;
    }
    
    public bool Contains(UnlockableItem item) => playerData.OwnedItems.Contains(item);
    public bool CanSee(UnlockableItem item) => playerData.VisbleItems.Contains(item);

    /// <summary>
    /// Returns the live list, so changes by the caller change the player's data directly; the same
    /// holds for GetOwnedItems and GetLifelistEntries.
    /// </summary>
    public List<UnlockableItem> GetVisibleItems()
    {
        return playerData.VisbleItems;
    }

    public List<UnlockableItem> GetOwnedItems()
    {
        return playerData.OwnedItems;
    }

    public PlayerRuntimeData GetDataToSave()
    {
        return playerData;
    }

    [Obsolete]
    public List<Milestone> GetDailyMilestones()
    {
        return MilestoneManager.Instance.GetDailyMilestonesWithIDs(playerData.DailyMilestonesProgessData);
    }

    /// <summary>
    /// Adds to BirdsVisible, which GetUnlockStatusOfBird reports as visible.
    /// </summary>
    public void SpotBird(BirdDefinition birdDefinition)
    {
        Debug.Log($"[{GetType()}] new bird ",this);
        playerData.BirdsVisible.Add(birdDefinition);
    }
    
    public bool KnowsThisBird(BirdDefinition birdDefinition)
    {
        // Checks photographed birds, not merely spotted ones.
        return  playerData.BirdsPhotographed.Contains(birdDefinition);
    }

    /// <summary>
    /// Every photo joins the album, but it counts as a discovery only with a main bird whose
    /// DistanceMultiplier is above 0. The first such photo of a bird records it, timestamps it and
    /// tells SaveManager; later ones add nothing more.
    /// </summary>
    public void HandleNewPhoto(PhotoData mPhotoData)
    {
        playerData.PhotoAlbumData.Add(mPhotoData);


        if (mPhotoData.MainBird != null && mPhotoData.PhotoScore.MainBirdScore.DistanceMultiplier > 0)
        {
            
            if(!playerData.BirdsPhotographed.Contains(mPhotoData.MainBird.BirdDefinition))
            {
                playerData.BirdsPhotographed.Add(mPhotoData.MainBird.BirdDefinition);
                playerData.LifeListDiscoveryEntries.Add(mPhotoData.MainBird.BirdDefinition.itemID,DateTime.Now);
                SaveManager.Instance.DiscoverBird(mPhotoData.MainBird.BirdDefinition);
            }
              
        }

        m_CallbackManager.OnPlayerInventoryChanged.Invoke();
    }

    

    /// <summary>
    /// Resolves each entry through BirdManager and adds only birds not already photographed.
    /// DateTime.Parse throws on an unparseable date, and no event is raised.
    /// </summary>
    public void HandleLifeListLoaded(List<DB_Lifelist> lifelistEntries)
    {
        foreach (var entry in lifelistEntries)
        {
            
            var bird = BirdManager.Instance.GetBirdDefByID(entry.FK_ID_Bird)
                ;
            if (!playerData.BirdsPhotographed.Contains(bird))
            {
                playerData.BirdsPhotographed.Add(bird);
                playerData.LifeListDiscoveryEntries.Add(bird.itemID,DateTime.Parse(entry.Date_Discovered));
            }

        }
    }


    public void AddDisplayPhotoData(PhotoData photoData)
    {
        playerData.PhotoAlbumData.Add(photoData);
    }

    public int GetMaxShots()
    {
        return 12;
    }

    public void SetFreePhotos(bool value)
    {
        photosAreFree = value;
    }

    /// <summary>
    /// With one shot left it returns true, drops the count to 0 and fires OnNoPhotosLeft; the next
    /// call returns false without firing.
    /// </summary>
    public bool TakePictureIfAble()
    {
        if (photosAreFree)
            return true;
        
        bool canTakePhoto = playerData.cameraShotsLeft > 0;

        if (canTakePhoto)
        {
            playerData.cameraShotsLeft--;
            
            if (playerData.cameraShotsLeft <= 0)
            {
                GetCallbackManager().OnNoPhotosLeft.Invoke();
            }
              
        }

        return canTakePhoto;
    }
    public List<PhotoData> GetPlayerAlbumData()
    {
        return playerData.PhotoAlbumData;
    }


    public List<BirdDefinition> GetLifelistEntries()
    {
        return playerData.BirdsPhotographed;
    }

    /// <summary>
    /// Formats with BirdseedDBDataProvider.displayDateFormat, and returns "???" for birds with no
    /// discovery entry.
    /// </summary>
    public string GetDiscoveryDateFor(string itemID)
    {
        if(playerData.LifeListDiscoveryEntries.ContainsKey(itemID))
        return playerData.LifeListDiscoveryEntries[itemID].ToString(BirdseedDBDataProvider.displayDateFormat);
        
        return "???";
    }

    /// <summary>
    /// Builds a new list each call with only the owned items flagged isStoreItem.
    /// </summary>
    public List<UnlockableItem> GetInventoryItems()
    {
        List<UnlockableItem> results = new List<UnlockableItem>();
        foreach (var item in playerData.OwnedItems)
        {
            if (item.isStoreItem)
            {
                results.Add(item);
            }
        }

        return results;
    }

    public int GetRemainingPhotos()
    {
        return playerData.cameraShotsLeft;
    }

    public void RefillPhotos()
    {
        playerData.cameraShotsLeft = ScoreManager.Instance.GetDefaultMaxPhotos();
    }

    public void UseConsumable(UnlockableItem unlockableItem)
    {
        // Needs an existing consumable entry, because the dictionary indexer throws otherwise; the
        // count is not clamped and no event fires.
        playerData.Consumables[unlockableItem.itemID] -= 1;
    }

    #endregion

     [Obsolete]
     public void SetMilestoneCompletedDate(Milestone milestone,DateTime now)
     {
         playerData.CompletedMilestones.Add(milestone.ID_Milestone,now);
         GetCallbackManager().OnMilestoneProgressUpdate.Invoke();
         GetCallbackManager().OnPlayerInventoryChanged.Invoke();
     }
     
     
     [Obsolete]
     public bool HasCompletedMilestone( Milestone milestone,out DateTime when)
     {
         return playerData.CompletedMilestones.TryGetValue(milestone.ID_Milestone, out when);
     }

     /// <summary>
     /// Checks in order: photographed gives unlocked, a discovery date or a spotted entry gives
     /// visible, and anything else is undiscovered.
     /// </summary>
     [Obsolete]
     public UnlockStatus GetUnlockStatusOfBird(BirdDefinition bird)
     {
         if (playerData.BirdsPhotographed.Contains(bird))
         {
             return UnlockStatus.unlocked;
         }

         if (playerData.LifeListDiscoveryEntries.ContainsKey(bird.itemID))
         {
             return UnlockStatus.visible;
         }

         if (playerData.BirdsVisible.Contains(bird))
         {
             return UnlockStatus.visible;
         }
         
         return UnlockStatus.undiscovered;
     }

     /// <summary>
     /// Linear search that returns the first album photo with that database ID, or null.
     /// </summary>
     public PhotoData GetPhotoByDatabaseID(int databaseID)
     {
         foreach (var photoInAlbum in playerData.PhotoAlbumData)
         {
             if (photoInAlbum.ID_Database == databaseID)
             {
                 return photoInAlbum;
             }
         }

         return null;
     }

     /// <summary>
     /// An empty album, or no matching photo scoring above 0, yields the UIDefaults default photo.
     /// The strict &gt; keeps the earliest photo when scores tie.
     /// </summary>
     public PhotoData GetHighestScorePhotoOf(BirdDefinition birdDefinition)
     {
         if (playerData.PhotoAlbumData.Count == 0)
         {
             return UIDefaults.Instance.DefaultPhoto;
         }
         PhotoData result = null;
         int currentScoreScored = 0;

         foreach (var photo in playerData.PhotoAlbumData)
         {
             if (photo.HasThisBird(birdDefinition,false))
             {
                 if (photo.PhotoScore.GetFinalScore() > currentScoreScored)
                 {
                     result = photo;
                     currentScoreScored = photo.PhotoScore.GetFinalScore();
                 }
             }
         }
         
         return result != null ? result : UIDefaults.Instance.DefaultPhoto;
     }
}

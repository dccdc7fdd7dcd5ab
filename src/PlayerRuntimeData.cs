/*
 * Holds one player's in-memory state: currencies, camera shots, unlockable and consumable items,
 * bird photo lists, and milestone progress counts keyed by milestone ID. An instance starts empty,
 * as a new player profile, or from a DB_User record. Inventory is then filled either from database
 * inventory rows or from ready-made item lists. ToDBUser and GetInventoryStatus turn the state
 * back into database records. The milestone methods read and write two ID-to-progress maps, and
 * SetProgressForMilestone asks MilestoneManager for each milestone's ProgressNeeded to cap the
 * stored value.
 */
using System;
using System.Collections.Generic;
using AYellowpaper.SerializedCollections;
using UnityEngine;

[Serializable]
public class PlayerRuntimeData
{
    /// <summary>
    /// Unity serialization skips this field, so it is set only by the constructors and leaves the
    /// object only as a string through ToDBUser.
    /// </summary>
    [NonSerialized] public DateTime lastLogin;
    public UserProfileData myPlayerProfile;
    //Inventory
    public int BottleCaps = 0;
    public int RainbowCaps = 0;
    public int cameraRefils = 0;
    /// <summary>
    /// The field initializer runs before every constructor, so each instance starts with 12 shots
    /// whichever constructor is used.
    /// </summary>
    public int cameraShotsLeft = 12;

    public List<UnlockableItem> OwnedItems = new List<UnlockableItem>();
    /// <summary>
    /// Quantities are keyed by itemID. SetInventoryItems fills this, and GetInventoryStatus reads
    /// it, writing 0 for a consumable with no entry.
    /// </summary>
    public SerializedDictionary<string, int> Consumables = new SerializedDictionary<string, int>();
    public List<UnlockableItem> VisbleItems = new List<UnlockableItem>();

    //BirdPhotoAlbum
    public List<BirdDefinition> BirdsVisible = new List<BirdDefinition>();
    public List<BirdDefinition> BirdsPhotographed = new List<BirdDefinition>();
    public List<PhotoData> PhotoAlbumData = new List<PhotoData>();

    //Player Progress
    [NonSerialized] public SerializedDictionary<string, DateTime> LifeListDiscoveryEntries = new SerializedDictionary<string, DateTime>();
    [NonSerialized] public SerializedDictionary<string, DateTime> CompletedMilestones = new SerializedDictionary<string, DateTime>();
    public SerializedDictionary<string, int> ProgressionMilestonesData = new SerializedDictionary<string, int>();
    public SerializedDictionary<string, int> DailyMilestonesProgessData = new SerializedDictionary<string, int>();
    /// <summary>
    /// Cleanup actions are kept by milestone ID next to DailyMilestonesProgessData. A milestone
    /// initialized from a saved value has none.
    /// </summary>
    public SerializedDictionary<string, Action> DailyMilestoneCleanupCallbacks = new SerializedDictionary<string, Action>();

    /// <summary>
    /// Field initializers have already built every collection, so these lines only swap in fresh
    /// empty maps; myPlayerProfile stays null and lastLogin stays at default(DateTime).
    /// </summary>
    public PlayerRuntimeData()
    {
        ProgressionMilestonesData = new SerializedDictionary<string, int>();
        DailyMilestonesProgessData = new SerializedDictionary<string, int>();
        BottleCaps = 0;
        cameraRefils = 0;
    }

    public PlayerRuntimeData(string platformID)
    {
        BottleCaps = 0;
        cameraRefils = 0;
        // startDate is copied from lastLogin, so a new player's start date and last login are the
        // same instant.
        lastLogin = DateTime.Now;
        myPlayerProfile = new UserProfileData()
        {
            startDate = lastLogin,
            lifeList = 0,
            equipmentLevel = 1,
            playTime = TimeSpan.Zero
        };
    }

    /// <summary>
    /// Currencies, equipment level, start date and last login are copied from the record.
    /// </summary>
    public PlayerRuntimeData(DB_User user)
    {
        BottleCaps = user.SoftCurrency;
        RainbowCaps = user.HardCurrency;
        myPlayerProfile = new UserProfileData();
        myPlayerProfile.equipmentLevel = user.EquipmentLevel;
        // On a failed parse the out value becomes DateTime.MinValue and the result is ignored.
        // Parsing uses the current culture, matching the ToString calls in ToDBUser.
        DateTime.TryParse(user.Date_Started, out myPlayerProfile.startDate);
        DateTime.TryParse(user.Date_LastLogin, out lastLogin);
        ProgressionMilestonesData = new SerializedDictionary<string, int>();
        DailyMilestonesProgessData = new SerializedDictionary<string, int>();
    }

    /// <summary>
    /// Each row's FK_ID_Item is looked up and placed in the visible or owned list by its
    /// Item_Status; rows with any other status are ignored, and row quantities are not read here.
    /// </summary>
    public void SetInventoryItemsFromDB(List<DB_Item> dB_Items, List<DB_ItemInventory> db_Status)
    {
        foreach (DB_ItemInventory inventoryEntry in db_Status)
        {
            switch (inventoryEntry.Item_Status)
            {
                case (int)ItemStatus.Visible:
                    VisbleItems.Add(InventoryDataManager.Instance.GetUnlockableItemByID(inventoryEntry.FK_ID_Item));
                    break;
                case (int)ItemStatus.Purchased:
                    UnlockableItem purchasedItem = InventoryDataManager.Instance.GetUnlockableItemByID(inventoryEntry.FK_ID_Item);
                    OwnedItems.Add(purchasedItem);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Items are appended to OwnedItems before the quantities are checked, so a consumable passed
    /// in the same call counts as owned. Dictionary.Add throws ArgumentException if an itemID
    /// already has a quantity.
    /// </summary>
    public void SetInventoryItems(List<UnlockableItem> items, List<(UnlockableItem, int)> consumableQtys)
    {
        OwnedItems.AddRange(items);
        foreach ((UnlockableItem item, int qty) in consumableQtys)
        {
            if (OwnedItems.Contains(item))
            {
                Consumables.Add(item.itemID, qty);
            }
            else
            {
                Debug.Log("[Inventory] Player does not own " + item.itemID);
            }
        }
    }

    public void SetShopItems(List<UnlockableItem> items)
    {
        VisbleItems.AddRange(items);
    }

    [Obsolete("Use the database.")]
    public void InitializeMilestone(string milestoneID, int value, MilestoneType milestoneType )
    {
        Dictionary<string, int> milestoneProgressDict = null;

        switch (milestoneType)
        {
            case MilestoneType.Progression:
                milestoneProgressDict = ProgressionMilestonesData;
                break;
            case MilestoneType.Mission:
                milestoneProgressDict = DailyMilestonesProgessData;
                break;
        }

        if (milestoneProgressDict.ContainsKey(milestoneID))
        {
            milestoneProgressDict[milestoneID] = value;
        }
        else
        {
            milestoneProgressDict.Add(milestoneID, value);
        }
    }

    [Obsolete("Use GetProgressForDailyMilestone or GetProgressForMilestone")]
    public void SetProgressForMilestone(string milestoneID, int value, Dictionary<string, int> milestoneDict, MilestoneType milestoneType)
    {
        Debug.Log($"[{this.GetType()}] Set progress for {milestoneID} progress: {value}");
        if (milestoneDict.ContainsKey(milestoneID))
        {
            milestoneDict[milestoneID] = value;
        }
        else
        {
            milestoneDict.Add(milestoneID, value);
        }

        try
        {
            Milestone milestone = MilestoneManager.Instance.GetMilestoneWithID(milestoneID, milestoneType);
            if (milestoneDict[milestoneID] >= milestone.ProgressNeeded)
            {
                milestoneDict[milestoneID] = milestone.ProgressNeeded;
            }
        }
        catch
        {
            Debug.LogError($"[{this.GetType()}] Couldn't locate milestone with ID {milestoneID}");
        }

    }
    [Obsolete("Use MilestoneManager.Instance.TryMilestoneProgression")]
    public void AddProgressToMilestone(string milestoneID, int progress, Dictionary<string, int> milestoneDict, MilestoneType milestoneType)
    {
        if (milestoneDict.ContainsKey(milestoneID))
        {
            SetProgressForMilestone(milestoneID, milestoneDict[milestoneID] + progress, milestoneDict, milestoneType);
        }
        else
        {
            SetProgressForMilestone(milestoneID, progress, milestoneDict, milestoneType);
        }
    }

    [Obsolete("Use GetProgressForDailyMilestone or GetProgressForMilestone")]
    public int GetProgressForMilestone(string milestoneID, Dictionary<string, int> milestoneDict)
    {
        if (milestoneDict.ContainsKey(milestoneID))
        {
            return milestoneDict[milestoneID];
        }

        return 0;
    }
    [Obsolete("Use MilestoneManager.Instance.GetProgressForMilestone(milestoneID) !-1 milestone not found.")]
    public int GetProgressForDailyMilestone(string milestoneID)
    {
        if (!DailyMilestonesProgessData.ContainsKey(milestoneID))
        {
            return -1;
        }

        return DailyMilestonesProgessData[milestoneID];
    }

    [Obsolete("Use MilestoneManager.Instance.AddMilestone()")]
    public void TrackMilestone(Milestone milestone, int progressValue = 0)
    {
        if (ProgressionMilestonesData.ContainsKey(milestone.ID_Milestone))
        {
            Debug.LogError($"[{this.GetType()}] Milestone {milestone.GetDescription()} alredy being tracked?");
        }
        else
        {
            ProgressionMilestonesData.Add(milestone.ID_Milestone, progressValue);
        }
    }

    [Obsolete("Should only be used for SOC player and rewind demo, using Update() instead and resetting when applicable")]
    public void TrackDailyMilestone(Milestone milestone, Action cleanupAction)
    {
        if (!DailyMilestonesProgessData.ContainsKey(milestone.ID_Milestone))
        {
            DailyMilestonesProgessData.Add(milestone.ID_Milestone, 0);
            DailyMilestoneCleanupCallbacks.Add(milestone.ID_Milestone, cleanupAction);
        }
    }

    [Obsolete("Should only be used for SOC player.")]
    public void RemoveDailyMilestone(Milestone milestone)
    {
        // The progress entry is removed before the cleanup action runs, so the cleanup sees the
        // milestone already gone. An untracked milestone is left alone and no cleanup runs.
        if (DailyMilestonesProgessData.ContainsKey(milestone.ID_Milestone))
        {
            DailyMilestonesProgessData.Remove(milestone.ID_Milestone);
            if (DailyMilestoneCleanupCallbacks.TryGetValue(milestone.ID_Milestone, out Action cleanup))
                cleanup();
            DailyMilestoneCleanupCallbacks.Remove(milestone.ID_Milestone);
        }
    }

    public DB_User ToDBUser()
    {
        return new DB_User()
        {
            Date_Started = myPlayerProfile.startDate.ToString(),
            Date_LastLogin = lastLogin.ToString(),
            EquipmentLevel = myPlayerProfile.equipmentLevel,
            HardCurrency = RainbowCaps,
            SoftCurrency = BottleCaps,
            LifeListEntries = BirdsPhotographed.Count,
        };
    }

    public List<DB_ItemInventory> GetInventoryStatus()
    {
        List<DB_ItemInventory> itemList = new List<DB_ItemInventory>();

        foreach (UnlockableItem item in VisbleItems)
        {
            DB_ItemInventory inventoryItem = item.ToDB_InventoryEntry();
            inventoryItem.Item_Status = (int)ItemStatus.Visible;
            inventoryItem.Item_Quantity = 1;
            itemList.Add(inventoryItem);
        }

        foreach (UnlockableItem item in OwnedItems)
        {
            DB_ItemInventory inventoryItem = item.ToDB_InventoryEntry();
            inventoryItem.Item_Status = (int)ItemStatus.Purchased;
            if (item.isConsumable)
            {
                if (Consumables.ContainsKey(item.itemID))
                {
                    inventoryItem.Item_Quantity = Consumables[item.itemID];
                }
                else
                {
                    inventoryItem.Item_Quantity = 0;
                }
            }
            else
            {
                inventoryItem.Item_Quantity = 1;
            }
            itemList.Add(inventoryItem);
        }

        return itemList;
    }

    [Obsolete("As of July 2025 DBP should only be used for SOC player and DB_Milestone being deprecated and replaced by SaveData.")]
    public void InitializeMilestonesFromDB(List<DB_Milestone> dbProgressData)
    {
        foreach (DB_Milestone progressData in dbProgressData)
        {
            switch (progressData.MilestoneType)
            {
                case (int)MilestoneType.Progression:
                    Milestone progressionMilestone = MilestoneManager.Instance.GetMilestoneWithID(progressData.ID_Milestone, MilestoneType.Progression);
                    if (progressionMilestone)
                        InitializeMilestone(progressionMilestone.ID_Milestone, progressData.CurrentProgress, MilestoneType.Progression);
                    break;
                case (int)MilestoneType.Mission:
                    Milestone dailyMilestone = MilestoneManager.Instance.GetMilestoneWithID(progressData.ID_Milestone, MilestoneType.Mission);

                    if (dailyMilestone)
                    {
                        InitializeMilestone(dailyMilestone.ID_Milestone, progressData.CurrentProgress, MilestoneType.Mission);
                    }
                    else
                    {
                        Debug.LogError($"[{this.GetType()}] DBP for milestone {progressData.ID_Milestone} failed to obtain a valid milestone");
                    } 
                    break;
                default:
                    break;
            }
        }
    }
}

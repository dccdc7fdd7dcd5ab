/*
 * Selects, stores and advances the player's milestones: progression milestones from
 * PlayerProgressionPool and daily missions rolled from MissionsPool. StartTrackingDailyMilestones
 * runs a coroutine that collects unrewarded progression milestones. It then either restores
 * today's saved missions or deletes them and rolls new ones, and hands the combined list to the
 * local player's TrackMilestones. Progress arrives through AddProgressToMilestone or
 * SetProgressForMilestone, which wrap SaveManager tasks in coroutines polled once per frame.
 * Reaching ProgressNeeded unlocks rewards and removes the condition's photo listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity.XR.CoreUtils;
using UnityEngine;
using UnityEngine.Events;

public class MilestoneManager : MonoBehaviour
{
    public MilestoneCatalogue PlayerProgressionPool;

    /// <summary>
    /// targetDailyMissions is how many missions RerollMilestonesRoutine asks
    /// GenerateNewDailyMilestones for.
    /// </summary>
    [Space]
    [Header("Daily Missions")] 
    [SerializeField] private int targetDailyMissions = 3; 
    /// <summary>
    /// When false, a picked milestone leaves the candidate list, so each catalogue entry appears at
    /// most once per roll. When true, the same Milestone object can be picked more than once.
    /// </summary>
    [SerializeField] private bool allowRepeatedMissionTypes = false;
    public MilestoneCatalogue MissionsPool;

    [Space] public UnityEvent OnMilestonesLoaded;
    public UnityEvent OnMilestoneDataUpdated;

    /// <summary>
    /// Assigned in Awake; with several managers in a scene, static callers reach whichever woke
    /// last.
    /// </summary>
    public static MilestoneManager Instance;
    

    // The progression milestones not yet rewarded, tracked beside the daily missions once the game starts.
    private readonly List<Milestone> trackedProgression = new List<Milestone>();
    // The saves of the missions GenerateNewDailyMilestones rolled, waited for before they are tracked.
    private readonly List<Coroutine> missionSaves = new List<Coroutine>();

    [SerializeField] bool useTestDateInsteadOfToday = false;    
    [SerializeField]  string testDate = "2020-02-20";

    private void Awake()
    {
        // Set in Awake so other components can reach the manager from their own Start, which Unity
        // runs after scene objects have woken.
        Instance = this;
    }

    void Start()
    {
        PlayerProgressionPool.Initialize();
    }


    public void StartTrackingDailyMilestones()
    {
        // The coroutine belongs to this component, so disabling or destroying it stops tracking
        // partway.
        StartCoroutine(DailyMilestonesRoutine());
    }
    
    private IEnumerator DailyMilestonesRoutine()
    {
        // Captured once, before any waiting, so the daily-login check at the end compares against
        // the day the routine began, even if the routine runs past midnight.
        var timeNow = DateTime.Now;
        foreach (var milestone in PlayerProgressionPool.MilestoneList)
        {
            var getRewardTask = SaveManager.Instance.GetMilestoneDataForID(milestone.ID_Milestone);
            // Polls the task each frame instead of awaiting it, which keeps every step on Unity's
            // coroutine loop.
            while (!getRewardTask.IsCompleted)
            {
                yield return null;
            }
            // A milestone counts as unrewarded when it has no saved record or its RewardObtained
            // is anything other than 1.
            if (getRewardTask.Result == null || getRewardTask.Result.RewardObtained != 1)
                trackedProgression.Add(milestone);
        }

        var getCreationDateTask = SaveManager.Instance.GetMissionCreationDate();
        while (!getCreationDateTask.IsCompleted)
        {
            yield return null;
        }

        DateTime lastLogin = getCreationDateTask.Result;
        
        var getTask = SaveManager.Instance.GetMilestoneIDsOfType(MilestoneType.Mission);
        while (!getTask.IsCompleted)
        {
            yield return null;
        }

        // Both dates become short-date strings so the comparison ignores time of day; a mission
        // set created at 08:00 and a start at 21:00 on the same day match.
        string lastLoginDateString = lastLogin.ToString(BirdseedDBDataProvider.shortDateFormat);
        string nowDateString = DateTime.Now.ToString(BirdseedDBDataProvider.shortDateFormat);
        
        Debug.Log($"[{GetType()}] Then: {lastLoginDateString} \n Now:{nowDateString} \n Count{getTask.Result.Count}",this);

        // Both conditions must hold. Missions created today but with zero saved IDs still trigger
        // a fresh roll, as does any set created on an earlier day.
        if (lastLoginDateString.Equals(nowDateString) && getTask.Result.Count != 0) //If the user already logged in
        {
            Debug.Log($"[{GetType()}] User already logged in today",this);
            
            List<Milestone> existingMilestones = new List<Milestone>();
            
            foreach (var item in getTask.Result)
            {
                    // IDs missing from MissionsPool are skipped entirely, so they are neither
                    // tracked nor configured.
                    var milestoneObject = GetMilestoneWithID(item, MilestoneType.Mission);
                    if (milestoneObject == null)
                        continue;
                    
                    var getProgressTask = SaveManager.Instance.GetMilestoneDataForID(item);
                    while (!getProgressTask.IsCompleted)
                    {
                        yield return null;
                    }

                    // Only unfinished, unrewarded missions are tracked; for example, saved
                    // progress 3 with ProgressNeeded 3 drops the mission. Result is read without a
                    // null check, so every saved mission ID is expected to have a record.
                    if ((getProgressTask.Result.CurrentProgress < milestoneObject.ProgressNeeded) 
                        && getProgressTask.Result.RewardObtained != 1)
                    {
                        existingMilestones.Add(milestoneObject);
                    }
                    
                    // Runs for finished missions too, so each condition asset gets back the target
                    // that was rolled and saved for today.
                    if (milestoneObject.MilestoneCondition != null)
                    {
                        milestoneObject.MilestoneCondition.LoadAdditionalInfo(getProgressTask.Result.AdditionalData);
                    }
            }

            Debug.Log($"[{GetType()}] Initializing with {existingMilestones.Count} milestones",this);

            // Today's unfinished missions come first in the list, followed by the unrewarded
            // progression milestones.
            PlayerDataManager.Instance.GetLocalPlayer().TrackMilestones(existingMilestones.Concat(trackedProgression).ToList());
        }
        else //new mission generation cycle
        {
            Debug.Log($"[{GetType()}] new login on {lastLogin.ToString(BirdseedDBDataProvider.shortDateFormat)} \n new milestones incoming" ,this);
            // Yielding the nested routine makes the login check below wait until the new missions
            // are saved and tracked.
            yield return RerollMilestonesRoutine();
        }

        // The first start of a calendar day is raised once its listeners are tracked.
        var localPlayer = PlayerDataManager.Instance.GetLocalPlayer();
        // Uses the player's saved lastLogin, which is a separate source from the mission creation
        // date that chose the branch above.
        if (localPlayer.GetDataToSave().lastLogin.Date != timeNow.Date)
            localPlayer.GetCallbackManager().OnFirstDailyLogin.Invoke();
    }

    IEnumerator RerollMilestonesRoutine()
    {
        // Get milestone references
        var getTask = SaveManager.Instance.GetMilestoneIDsOfType(MilestoneType.Mission);
        while (!getTask.IsCompleted)
        {
            yield return null;
        }

        // Clear milestones
        var deleteTask = SaveManager.Instance.DeleteMilestonesByID(getTask.Result);
    
        while (!deleteTask.IsCompleted)
        {
            yield return null;
        }

        // Create new missions
        var generatedMilestones = GenerateNewDailyMilestones(targetDailyMissions);
        foreach (var save in missionSaves)
        {
            // Yielding a Coroutine suspends until that save finishes, so tracking starts only
            // after every new record is written.
            yield return save;
        }
        // Cleared so a later reroll does not wait on these saves again.
        missionSaves.Clear();
        
        // Track the new milestones
        PlayerDataManager.Instance.GetLocalPlayer().TrackMilestones(generatedMilestones.Concat(trackedProgression).ToList());
    }

    public void RerollMilestones()
    {
        // Public entry that replaces today's missions at once, without the same-day check.
        StartCoroutine(RerollMilestonesRoutine());
    }

    public List<Milestone> GenerateNewDailyMilestones(int amount = 3)
    {
        // Copy the pool over to provide new references
        var remainingMissions = new List<Milestone>(MissionsPool.MilestoneList);
        var returnList = new List<Milestone>();

        // With amount 3 and five candidates, repeats off, three distinct missions come back. With
        // two candidates the loop logs an error and returns those two. An amount of 0 or less
        // returns an empty list.
        while (returnList.Count < amount)
        {
            // If we run out of pool stop generating
            if (remainingMissions.Count <= 0)
            {
                Debug.LogError($"[{GetType()}] Milestone manager ran out of milestone copies",this);
                break;
            }

            // Add a random valid milestone
            var randomIndex = UnityEngine.Random.Range(0, remainingMissions.Count);
            var currentMilestone = remainingMissions[randomIndex];
            var ConfigureCondition = false;
            if (currentMilestone.MilestoneCondition is MilestoneCondition_PhotographSpecificBird photoSpecific)
            {
                //Get Species list from todays pool
                photoSpecific.TargetBird = BirdManager.Instance.GetBirdFromTodaysPool();
                ConfigureCondition = true;
            }
            else if(currentMilestone.MilestoneCondition is MilestoneCondition_PhotographRarity photoRarity)
            {
                    var RaritiesInPool = new List<BirdRarity>();
                    RaritiesInPool.Add(BirdRarity.common);
                    RaritiesInPool.Add(BirdRarity.uncommon);
                    RaritiesInPool.Add(BirdRarity.rare);
                    
                    
                    // The list holds three entries here, so this branch always configures, giving
                    // each of the three rarities an equal chance.
                    if (RaritiesInPool.Count > 0)
                    {
                        photoRarity.TargetRarity = RaritiesInPool[UnityEngine.Random.Range(0, RaritiesInPool.Count)];
                        ConfigureCondition = true;
                    }
            } else if( currentMilestone.MilestoneCondition is MilestoneCondition_PhotographBehaviour photoCondition)
            {
                // Only the count of valid behaviours is checked; the target itself is drawn from
                // the condition's own allowedBehaviours list.
                if (BirdManager.Instance.GetValidBehaviours().Count > 0)
                {
                    photoCondition.TargetBehaviour = photoCondition.GenerateTargetBehaviourFromAllowedList();
                    ConfigureCondition = true;
                }

            }
            else
            {
                // Any other condition type, or a milestone whose condition is null, needs no setup
                // and is accepted.
                ConfigureCondition = true;
            }
            
            // If a valid missions is selected,add it to the return list 
            if (ConfigureCondition)
            {
                returnList.Add(currentMilestone);

                if (!allowRepeatedMissionTypes)
                {
                    remainingMissions.Remove(currentMilestone);
                }
            }
            else
            {
                // A rejected milestone is removed whatever allowRepeatedMissionTypes says, so the
                // loop cannot keep drawing it.
                remainingMissions.Remove(currentMilestone);
            }
        }
        
        // Save the daily missions as rewardables
        foreach (var item in returnList)
        {
            // Saved after the loop, so the additional data carries the target just configured.
            // Each call queues a save coroutine in missionSaves.
            CreateDailyMilestone(item.ID_Milestone, item.GetAdditionalData());
        }

        return returnList;
    }

    private void HandleMilestoneUnlocks(Milestone milestone, PlayerInventory playerInventory)
    {
        Debug.Log($"[{GetType()}] Reward claimed for milestone {milestone.name}",this);

        // Unlock rewards
        foreach (var item in milestone.UnlockableItems)
        {
            item.Unlock(playerInventory);
        }
        
        // Discover new cosmetics from the milestone
        foreach (var item in milestone.DiscoverableItems)
        {
            item.Discover(playerInventory);
        }
        
        // Unlocks and discoveries are written with the rest of the inventory data, then the
        // milestone is marked claimed.
        SaveManager.Instance.SaveAllData(playerInventory.GetDataToSave());
        
        SaveManager.Instance.SetRewardClaimed(milestone);

        // Unity's object test is false for a missing or destroyed condition, which is then
        // skipped.
        if (milestone.MilestoneCondition)
        {
            Debug.Log($"[{GetType()}] Removing condition from tracking {milestone.MilestoneCondition}\n {milestone.GetDescription()}",this);
            // Unhooking the condition's photo listener stops further progress on a milestone
            // already rewarded.
            milestone.MilestoneCondition.Cleanup(PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager());
        }
    }
    
    public async Task<int> GetProgressForMilestone(Milestone milestone)
    {
        // Forwards the ID to the private overload, which returns SaveManager's stored progress.
        // AddProgressToMilestoneAsync treats -1 as no record.
        return await GetProgressForMilestone(milestone.ID_Milestone);
    }

    private async Task<int> GetProgressForMilestone(string milestoneID)
    {
        return await SaveManager.Instance.GetProgressForMilestone(milestoneID);
    }
    
    public void AddProgressToMilestone(Milestone milestone, int addProgress = 1,MilestoneType milestoneType = MilestoneType.Progression, int delay = 0)
    {
        // Fire-and-forget: callers get no result or completion signal, and the work runs in a
        // coroutine on this component.
        StartCoroutine(AddProgressRoutine(milestone, addProgress, milestoneType,delay));
    }

    public void SetProgressForMilestone(Milestone milestone, int progress, MilestoneType milestoneType = MilestoneType.Progression)
    {
        StartCoroutine(SetProgressRoutine(milestone, progress, milestoneType));
    }

    public void CreateDailyMilestone(string id, string additionalData)
    {
        // Keeps the returned coroutine so RerollMilestonesRoutine can wait for the save.
        missionSaves.Add(SaveManager.Instance.CreateDailyMilestone(id, additionalData));
    }

    IEnumerator SetProgressRoutine(Milestone milestone, int target = 1, MilestoneType milestoneType = MilestoneType.Progression)
    {
        var setTask = SetProgressForMilestoneAsync(milestone, target, milestoneType);

        while (!setTask.IsCompleted)
        {
            yield return null;
        }
    }
    
    private async Task SetProgressForMilestoneAsync(Milestone milestone, int targetProgress, MilestoneType milestoneType = MilestoneType.Progression)
    {
        // Writes the progress with empty additional data, then uses the returned record to decide
        // on unlocking.
        DB_Milestone milestoneData = await SaveManager.Instance.SetProgressForMilestoneAsync(milestone.ID_Milestone , targetProgress, milestoneType, "");

        // Listeners are told of every write, even one that leaves the value unchanged.
        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnMilestoneProgressUpdate.Invoke();

        Debug.Log($"[{GetType()}] Set progress to {targetProgress} for Milestone {milestone.GetDescription()} {milestoneData.CurrentProgress}/{milestone.ProgressNeeded}",this);

        // Compares the requested value, not the stored one, with ProgressNeeded, and unlocks only
        // while RewardObtained is 0. For example, target 5 with ProgressNeeded 5 and
        // RewardObtained 0 unlocks.
        if (targetProgress >= milestone.ProgressNeeded && milestoneData.RewardObtained == 0)
        {
            HandleMilestoneUnlocks(milestone,PlayerDataManager.Instance.GetLocalPlayer());
        }
    }
    
    private IEnumerator AddProgressRoutine(Milestone milestone, int addProgress = 1,MilestoneType milestoneType = MilestoneType.Progression, int delay = 0)
    {
        // delay counts frames, so with delay 2 the routine yields two frames before starting the
        // save.
        if (delay > 0)
        {
            for (var i = 0; i < delay; i++)
            {
                yield return null;
            }
        }
        var addRoutine = AddProgressToMilestoneAsync(milestone, addProgress, milestoneType);
        // The routine only waits for the task; it never reads the task's result or exception.
        while (!addRoutine.IsCompleted)
        {
            yield return null;
        }
    }
    
    private async Task AddProgressToMilestoneAsync(Milestone milestone, int addProgress = 1, MilestoneType milestoneType = MilestoneType.Progression)
    {
        int milestoneProgress = await GetProgressForMilestone(milestone.ID_Milestone);

        // A milestone already at or past its goal is left alone, so nothing is written and its
        // unlock cannot run a second time.
        if (milestoneProgress >= milestone.ProgressNeeded)
        {
            Debug.Log($"[{GetType()}] Add Attempt:",this);
            return;
        }
        
        // -1 marks a milestone with no stored progress yet; it starts at addProgress instead of
        // adding to -1.
        if (milestoneProgress == -1)
        {
            Debug.Log($"[{GetType()}] Adding progress to a milestone not previously tracked",this);
            milestoneProgress = addProgress;
        }
        else
        {
            // Example: stored 2, addProgress 1 and ProgressNeeded 3 give 3, and the write below
            // then reaches the unlock check.
            milestoneProgress += addProgress;
        }
        
        await SetProgressForMilestoneAsync(milestone,milestoneProgress, milestoneType);
    }

    public async Task<List<Milestone>> GetDailyMilestonesAsync()
    {
        // Get milestones references from active database
        var referenceMilestones = await SaveManager.Instance.GetMilestoneIDsOfType(MilestoneType.Mission);
    
        Debug.Log($"[{GetType()}] Daily milestones to Get: {referenceMilestones.Count}",this);
        
        // Obtain references from milestone catalogue
        var fromPool = new List<Milestone>();
        
        // IDs that MissionsPool does not contain are dropped, so the result can be shorter than
        // the saved ID list.
        foreach (var milestone in referenceMilestones)
        {
            Milestone milestoneToAdd = GetMilestoneWithID(milestone, MilestoneType.Mission);
            
            if(milestoneToAdd != null)
                fromPool.Add(milestoneToAdd);
        }
        
        return fromPool;
    }

    [Obsolete]
    public List<Milestone> GetMilestonesWithIDs(Dictionary<string, int> dictReference)
    {
        var returnValue = new List<Milestone>();

        // Only the keys are used; progress values are ignored, and entries missing from
        // PlayerProgressionPool are skipped.
        foreach (var IDAndProgress in dictReference.ToList())
        {
            var milestoneToAdd = PlayerProgressionPool.GetMilestoneWithID(IDAndProgress.Key);
            
            if(milestoneToAdd)
                returnValue.Add(milestoneToAdd);
        }

        return returnValue;
    }
    
    
    public List<Milestone> GetDailyMilestonesWithIDs(Dictionary<string, int> dictReference)
    {
        var returnValue = new List<Milestone>();

        foreach (var IDAndProgress in dictReference.ToList())
        {
            // An exception from any lookup is caught and logged for that entry alone, so one bad
            // ID does not stop the rest.
            try
            {
                var milestoneToAdd = MissionsPool.GetMilestoneWithID(IDAndProgress.Key);
            
                if(milestoneToAdd)
                    returnValue.Add(milestoneToAdd);
            }
            catch
            {
                Debug.Log($"[{GetType()}] Could not add milestone {IDAndProgress.Key}",this);
            }
        }

        return returnValue;
    }

    public Milestone GetMilestoneWithID(string milestoneID, MilestoneType milestoneType = MilestoneType.Progression)
    {
        Milestone milestone = null;
        
        switch (milestoneType)
        {
            case MilestoneType.Progression:
                milestone = PlayerProgressionPool.GetMilestoneWithID(milestoneID);
                break;
            
            case MilestoneType.Mission:
                milestone = MissionsPool.GetMilestoneWithID(milestoneID);
                break;
            
            // TrailPass milestones are looked up in the progression pool; a type not listed here
            // returns null.
            case MilestoneType.TrailPass:
                milestone = PlayerProgressionPool.GetMilestoneWithID(milestoneID);
                break;
        }

        return milestone;
    }

    public Milestone GetDailyMilestoneWithID(string milestoneID)
    {
        // Same result as GetMilestoneWithID with the Mission type.
        return MissionsPool.GetMilestoneWithID(milestoneID);
    }

    public void AddMilestone(Milestone addMilestone, MilestoneType milestoneType)
    {
        switch (milestoneType)
        {
            case MilestoneType.Progression:
                PlayerProgressionPool.AddMilestone(addMilestone);
                break;
            case MilestoneType.Mission:
                MissionsPool.AddMilestone(addMilestone);
                break; 
            case MilestoneType.TrailPass:
                // TrailPass milestones are not stored in any pool.
                Debug.LogWarning($"[{GetType()}] No milestones for the trail pass yet",this);
                break;
        }
    }
    
}

/*
 * Keeps the game's state in a local SQLite database through DatabaseConnection, and converts
 * between DB_ row types and runtime objects such as PlayerRuntimeData, PhotoData, Milestone and
 * BirdDefinition. ConnectAndEnsureUser must run first, because it is the only place that assigns
 * the connection field and creates the tables; every other method uses that field. After it runs,
 * the Initialize methods add static rows (items, birds, milestones), the Save methods write
 * runtime state back one row at a time, and the Get methods read rows or work out dates and unlock
 * status from them. To change an existing row, the code reads it by ID, edits the object, and
 * passes it to the same InsertAsync call used for new rows.
 */
using SQLite4Unity3d;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using UnityEngine.Android;
using System.Threading.Tasks;
using AYellowpaper.SerializedCollections;
using UnityEngine.Events;

public class BirdseedDBDataProvider : MonoBehaviour
{

    /// <summary>
    /// File name handed to DatabaseConnection in ConnectAndEnsureUser; changing it in the inspector
    /// points the game at a different database file.
    /// </summary>
    [SerializeField]
    private string DatabaseName = "Game.db";
    /// <summary>
    /// Null until ConnectAndEnsureUser runs; it is cleared nowhere, and OnApplicationQuit closes
    /// it.
    /// </summary>
    private DatabaseConnection connection;
    
    // Events 
    public UnityEvent OnDatabaseWaitingStarted;
    public UnityEvent OnDatabaseWaitingEnded;
    public UnityEvent OnDatabaseCreated;

    [SerializeField]
    public DB_User LoadedUser;

    /// <summary>
    /// Used for the day-level dates on milestones (DateCreated) and on the daily bird pool
    /// (DateRolled), which are read back with DateTime.TryParse.
    /// </summary>
    public static string shortDateFormat = "yyyy-MM-dd";
    public static string displayDateFormat = "dd/MM/yyyy";
    /// <summary>
    /// Used for the user's Date_Started and Date_LastLogin, which include the time of day.
    /// </summary>
    public static string longDateFormat = "yyyy-MM-dd HH:mm:ss";

    // SETUP AND MANAGE THE SAVE 

    public async Task<PlayerRuntimeData> ConnectAndEnsureUser(string platformId, string displayName )
    {
        // The connection is opened before any table exists, so foreign keys are switched on and
        // all tables are created here, before the first query.
        connection = new DatabaseConnection(DatabaseName, false);

        // Enable foreign key to max sure entries are valid
        await connection.EnableForeignKeysAsync();

        // Every table is created on each connect; ResetDatabase drops these same fourteen tables
        // and does not create them again.
        await connection.CreateTableAsync<DB_User>();
        await connection.CreateTableAsync<DB_Milestone>();
        await connection.CreateTableAsync<DB_ItemType>();
        await connection.CreateTableAsync<DB_Item>();
        await connection.CreateTableAsync<DB_ItemInventory>();
        await connection.CreateTableAsync<DB_Behaviour>();
        await connection.CreateTableAsync<DB_Bird>();
        await connection.CreateTableAsync<DB_BirdToBehaviour>();
        await connection.CreateTableAsync<DB_BirdPool>();
        await connection.CreateTableAsync<DB_Lifelist>();
        await connection.CreateTableAsync<DB_SavedTexrures>();
        await connection.CreateTableAsync<DB_PhotoData>();
        await connection.CreateTableAsync<DB_PhotoScore>();

        await connection.CreateTableAsync<DB_Postcard>();

        // Try loading from database
        List<DB_User> userResult = await connection.QueryAsync<DB_User>(DatabaseQueries.GetUserByPlatformId, platformId);

        // Create a new user if not found
        DB_User userFromDB = userResult.FirstOrDefault();
        // The login before this one; a new user has none.
        DateTime.TryParse(userFromDB?.Date_LastLogin, out DateTime previousLogin);
        // The last-login value must be read above, before this branch changes Date_LastLogin to
        // now; otherwise runtimeData.lastLogin would hold the current session's time.
        if (userFromDB == null)
        {
            // New users start at EquipmentLevel 1 with zero of both currencies and no life list
            // entries, and both dates are set to the same timestamp.
            userFromDB = new DB_User
            {
                PlatformID = platformId,
                DisplayName = displayName,
                Date_Started = DateTime.Now.ToString(longDateFormat),
                Date_LastLogin = DateTime.Now.ToString(longDateFormat),
                EquipmentLevel = 1,
                SoftCurrency = 0,
                HardCurrency= 0,
                LifeListEntries = 0

            }; 

            Debug.Log($"[{this.GetType()}] Created new user {userFromDB.DisplayName}", this);
        }
        else
        {
            Debug.Log($"[{this.GetType()}] Found existing user {userFromDB.DisplayName}", this);
            // Only the login date changes for a returning user; the other fields keep their stored
            // values.
            userFromDB.Date_LastLogin = DateTime.Now.ToString(longDateFormat);
        }

        // Write the user to the database
        await connection.InsertAsync<DB_User>(userFromDB);


        // Construct player data from remote and local
        PlayerRuntimeData runtimeData = new PlayerRuntimeData(userFromDB);
        // For a new user, TryParse receives null and fails, so lastLogin is DateTime.MinValue.
        // Callers can use that to tell a first session from a returning one.
        runtimeData.lastLogin = previousLogin;

        // The inventory is loaded last, after the user row is written, so the returned object
        // holds the user's data and the item data together.
        await GetInventoryData(runtimeData);

        return runtimeData;

    }

    /// <summary>
    /// Reads the full item catalogue and every inventory-status row, and leaves it to
    /// SetInventoryItemsFromDB to join the two lists.
    /// </summary>
    private async Task GetInventoryData(PlayerRuntimeData runtimeData)
    {
        List<DB_Item> dbItems = await connection.GetAllAsync<DB_Item>();
        List<DB_ItemInventory> dbInventoryItems = await connection.GetAllAsync<DB_ItemInventory>();

        Debug.Log($"[DataProvider] Items with status {dbInventoryItems.Count}", this);
        runtimeData.SetInventoryItemsFromDB(dbItems, dbInventoryItems);
    }

    /// <summary>
    /// Returns every milestone row of every type, unfiltered.
    /// </summary>
    private async Task<List<DB_Milestone>> GetMilestoneData()
    {
        return await connection.GetAllAsync<DB_Milestone>();
    }

    // SOME DATABASE INITIALIZATION

    public async Task InitializeMilestones( List<Milestone> milestones)
    {

        // All milestones are converted first and written in one InsertAllAsync call, not with one
        // await per row.
        List<DB_Milestone> DB_Milestones = new List<DB_Milestone>();

        foreach (Milestone milestone in milestones)
        {
            DB_Milestones.Add(milestone.TO_DB_MilestoneProgress());
        }
        await connection.InsertAllAsync(DB_Milestones);

    }
    /// <summary>
    /// Converts each BirdDefinition with TO_DB_Bird and writes the whole list in one batch insert.
    /// </summary>
    public async Task InitializeBirdsTableAsync( List<BirdDefinition> birds)
    {
        // static birds
        // Convert bird definition to database entries

            List<DB_Bird> dbBirds = new List<DB_Bird>();

            foreach (BirdDefinition def in birds){

               dbBirds.Add(def.TO_DB_Bird());

                
            }

            await connection.InsertAllAsync(dbBirds);
    }

    /// <summary>
    /// Writes each status row from GetInventoryStatus with its own awaited insert, in list order.
    /// </summary>
    public async Task SaveInventory(PlayerRuntimeData data)
    {
         List<DB_ItemInventory> items = data.GetInventoryStatus();

        foreach (var item in items)
        {
            await connection.InsertAsync(item);
        }
    }

    /// <summary>
    /// A null discovery dictionary returns without writing. Otherwise each entry becomes a
    /// DB_Lifelist row keyed by bird ID, and the entry's value is stored through its ToString().
    /// </summary>
    [Obsolete]
    public async Task SaveLifelistProgress(PlayerRuntimeData data)
    {
        if (data.LifeListDiscoveryEntries == null)
        {
            return;
        }

        foreach (var birdID in data.LifeListDiscoveryEntries)
        {
            await connection.InsertAsync(new DB_Lifelist
            {
                FK_ID_Bird = birdID.Key,
                Date_Discovered= birdID.Value.ToString(),
            });

        }

    }

    /// <summary>
    /// Returns the database ID of the saved photo and also writes it into photoData.ID_Database.
    /// </summary>
    public async Task<int> SaveNewPhoto(PhotoData photoData)
    {

        int result = await connection.InsertNewAsync(photoData.To_DB_PhotoData());



        // A 0 or -1 insert result only logs an error; the method still goes on to look the photo
        // up by file path.
        if (result == -1 || result == 0)
        {
            Debug.LogError($"[{this.GetType()}] Error saving new photo", this);
        }

        // The new row's ID is found again by matching FilePath. If several rows share a path, the
        // first row the query returns decides the ID.
        List<DB_PhotoData> insertResult = await connection.QueryAsync<DB_PhotoData>(DatabaseQueries.GetPhotoDatabyFilepath, photoData.FilePath);

        if (insertResult.Count > 0)
        {
            int id = insertResult.FirstOrDefault().ID_PhotoData;
            photoData.ID_Database = id;


            return id;
        }

        // assume a failiure happend here 
        return photoData.ID_Database;
    }
    /// <summary>
    /// Loads the row before deleting it. If the lookup yields null, nothing is deleted.
    /// </summary>
    public async Task DeletePhotoByID(int id)
    {
        var instance = await connection.GetByIdAsync<DB_PhotoData>(id);

        if (instance != null) { 
            await connection.DeleteAsync<DB_PhotoData>(instance);
        }

    }
    public async Task<List<DB_PhotoData>> GetAllPhotos()
    {
        return await connection.GetAllAsync<DB_PhotoData>();
    }

        /// <summary>
        /// Inserts one row per album entry, using the same To_DB_PhotoData conversion as
        /// SaveNewPhoto, but does not read back database IDs.
        /// </summary>
        public async Task SaveAllPhotoData(PlayerRuntimeData data)
    {
        foreach (var photo in data.PhotoAlbumData)
        {
            await connection.InsertAsync(photo.To_DB_PhotoData());
        }
    }

    /// <summary>
    /// Each of the per-bird photo queries below passes BirdID as the only parameter to its named
    /// query in DatabaseQueries and returns that query's rows as a list.
    /// </summary>
    public async Task<List<DB_PhotoData>> GetAllPhotosForBird(string BirdID)
    {
        return await connection.QueryAsync<DB_PhotoData>(DatabaseQueries.GetAllPhotosForBird, BirdID);

    }

    public async Task<List<DB_PhotoData>> GetLatestPhotoOfBird(string BirdID)
    {
        return await connection.QueryAsync<DB_PhotoData>(DatabaseQueries.GetLatestPhotoOfBird, BirdID);

    }

    public async Task<List<DB_PhotoData>> GetMostRecentPhotoOfBird(string BirdID)
    {
        return await connection.QueryAsync<DB_PhotoData>(DatabaseQueries.GetMostRecentPhotoOfBird, BirdID);

    }

    public async Task<List<DB_PhotoData>> GetHighestScorePhotoOfBird(string BirdID)
    {
        return await connection.QueryAsync<DB_PhotoData>(DatabaseQueries.GetHighestScorePhotoOfBird, BirdID);

    }

    /// <summary>
    /// Drops the tables but does not recreate them. Anything that uses them afterwards needs
    /// ConnectAndEnsureUser to run again so the CreateTableAsync calls rebuild them.
    /// </summary>
    public async Task ResetDatabase()
    {
        await connection.DropTableAsync<DB_Postcard>();
        await connection.DropTableAsync<DB_PhotoScore>();
        await connection.DropTableAsync<DB_PhotoData>();
        await connection.DropTableAsync<DB_SavedTexrures>();
        await connection.DropTableAsync<DB_Lifelist>();
        await connection.DropTableAsync<DB_BirdToBehaviour>();
        await connection.DropTableAsync<DB_Bird>();
        await connection.DropTableAsync<DB_Behaviour>();
        await connection.DropTableAsync<DB_ItemInventory>();
        await connection.DropTableAsync<DB_Item>();
        await connection.DropTableAsync<DB_BirdPool>();
        await connection.DropTableAsync<DB_ItemType>();
        await connection.DropTableAsync<DB_Milestone>();
        await connection.DropTableAsync<DB_User>();




    }

    #region MILESTONES
    /// <summary>
    /// Writes one milestone row for every entry in the two progress dictionaries on the runtime
    /// data. The key is the milestone ID and the value is the current progress.
    /// </summary>
    public async Task SaveAllMilestoneProgress(PlayerRuntimeData data)
    {

        // Save all of the progression data 
        // If its an new progress, the milestone will be created
        foreach (KeyValuePair<string, int> progress in data.ProgressionMilestonesData) {

            var milestone = MilestoneManager.Instance.GetMilestoneWithID(progress.Key, MilestoneType.Progression);
            // A milestone counts as complete when progress reaches the target, so with
            // ProgressNeeded 5, a progress of 5 or 6 stores RewardObtained 1 and a progress of 4
            // stores 0.
            bool completed = progress.Value >= milestone .ProgressNeeded;
            await connection.InsertAsync<DB_Milestone>(new DB_Milestone
            {
                ID_Milestone = progress.Key,
                CurrentProgress = progress.Value,
                MilestoneType = (int)MilestoneType.Progression,
                RewardObtained = (completed)? 1: 0
            });
        }
        // Daily entries are looked up in MilestoneManager as MilestoneType.Mission, but the row
        // written below records MilestoneType.Daily.
        foreach (KeyValuePair<string, int> progress in data.DailyMilestonesProgessData)
        {
            var milestone = MilestoneManager.Instance.GetMilestoneWithID(progress.Key, MilestoneType.Mission);

            bool completed = progress.Value >= milestone.ProgressNeeded;

            // DateCreated keeps the date from any row already stored under this ID and uses
            // today's short date only for a new row, so saving again does not move the day a daily
            // milestone started.
            await connection.InsertAsync<DB_Milestone>(new DB_Milestone
            {
                ID_Milestone = progress.Key,
                CurrentProgress = progress.Value,
                MilestoneType = (int)MilestoneType.Daily,
                RewardObtained = (completed) ? 1 : 0,
                AdditionalData = milestone.GetAdditionalData(),
                DateCreated = (await connection.GetByIdAsync<DB_Milestone>(progress.Key))?.DateCreated ?? DateTime.Now.ToString(shortDateFormat)
            });
        }

    }

    /// <summary>
    /// Returns -1 when no row exists, so callers can tell a milestone that was never tracked from
    /// one with 0 progress.
    /// </summary>
    public async Task<int> GetProgressForMilestone(string MilestoneID)
    {
        int progress = -1;

        var result = await connection.GetByIdAsync<DB_Milestone>(MilestoneID);

        if (result!=null) {
            progress = result.CurrentProgress;
        
        }

        return progress ;
    }

    /// <summary>
    /// Adds a Mission row at progress 0 with today's date only when the ID is not yet stored.
    /// </summary>
    public async Task CreateDailyMilestone(string id, string additionalData)
    {

        DB_Milestone result = await connection.GetByIdAsync<DB_Milestone>(id);
        if (result == null)
        {
            result = new DB_Milestone
            {
                ID_Milestone = id,
                CurrentProgress = 0,
                MilestoneType = (int)MilestoneType.Mission,
                AdditionalData = additionalData,
                RewardObtained = 0,
                DateCreated = DateTime.Now.ToString(shortDateFormat)
            };

            await connection.InsertAsync<DB_Milestone>(result);
        }
        else
        {
            // An existing row is never changed here. The parse-fail check reduces to a parse
            // failure, because a failed TryParse leaves MinValue, which never equals DateTime.Now,
            // and that case only writes a log line.
            DateTime lastMilestoneDate; 
            bool parseLastMilestoneSuccess = DateTime.TryParse(result.DateCreated, out lastMilestoneDate);

            if (!parseLastMilestoneSuccess && !lastMilestoneDate.Equals(DateTime.Now))
            {
                Debug.Log($"[{this.GetType()}] Replace i guess?", this);
            }

        }

    }

    /// <summary>
    /// Sets the progress of specified milestone, will override
    /// </summary>
    /// <param name="MilestoneID"></param>
    /// <param name="targetProgress"></param>
    /// <param name="additionalData"></param>
    /// <param name="milestoneType"></param>
    /// <param name="reward"></param>
    /// <returns></returns>
    public async Task<DB_Milestone> SetProgressForMilestone(string MilestoneID, int targetProgress, string additionalData = "", MilestoneType milestoneType = MilestoneType.Progression, int reward = 0) {


        // This overwrites progress rather than adding to it. additionalData, milestoneType and
        // reward apply only when the row is new.
        var milestoneP = await connection.GetByIdAsync<DB_Milestone>(MilestoneID);

        // For an existing row, only CurrentProgress changes; its type, reward and additional data
        // are kept.
        if (milestoneP != null) {

            milestoneP.CurrentProgress = targetProgress;

        } else
        {

            // Create if new 

            milestoneP = new DB_Milestone
            {
                ID_Milestone = MilestoneID,
                CurrentProgress = targetProgress,
                AdditionalData = additionalData,
                MilestoneType = (int)milestoneType,
                RewardObtained = reward
            };
           
        }

        await connection.InsertAsync(milestoneP);

        // Returns the object that was written, so the caller can see the fields that were kept on
        // an existing row.
        return milestoneP;
    }

    /// <summary>
    /// Adds to the stored progress instead of replacing it. With 3 stored and addProgress 1, the
    /// row becomes 4; with no row, a new row starts at addProgress.
    /// </summary>
    public async Task AddProgressToMilestone(string MilestoneID, int addProgress = 1, MilestoneType milestoneType = MilestoneType.Progression)
    {

        DB_Milestone currentMilestone = await connection.GetByIdAsync<DB_Milestone>(MilestoneID);

        if (currentMilestone!=null)
        {
            currentMilestone.CurrentProgress += addProgress;

        } else
        {

            // A row created here sets only ID, progress and type, and leaves RewardObtained,
            // AdditionalData and DateCreated at their defaults.
            currentMilestone = new DB_Milestone { 

                ID_Milestone = MilestoneID,
                CurrentProgress = addProgress,
                MilestoneType = (int)milestoneType
            };
        }

        await connection.InsertAsync(currentMilestone);
        
    }

    public async Task<DB_Milestone> GetMilestoneDataWithID(string milestoneID)
    {
        return await connection.GetByIdAsync<DB_Milestone>(milestoneID);
    }
    #endregion


    #region LIFELIST AND BEHAVIOUR
    /// <summary>
    /// The date is formatted with ToShortDateString, which follows the current culture's pattern
    /// and not shortDateFormat.
    /// </summary>
    public async Task DiscoverBird(string birdID, DateTime dateDiscovered){

       await connection.InsertAsync(new DB_Lifelist { 
            FK_ID_Bird = birdID,
            Date_Discovered = dateDiscovered.ToShortDateString()
        });

    }

    public async Task<List<DB_Lifelist>> GetDiscoveredBirdsAsync()
    {
        return await connection.GetAllAsync<DB_Lifelist>();
    }

    /// <summary>
    /// Reduces the life list to just the bird IDs, in the order GetAllAsync returns the rows.
    /// </summary>
    public async Task<List<string>> GetDiscoveredBirdsIDAsync()
    {
        var dbResult = await connection.GetAllAsync<DB_Lifelist>();
        List<string> resultIDs = new List<string>();
        foreach (var item in dbResult)
        {
            resultIDs.Add(item.FK_ID_Bird);
        }
        return resultIDs;
    }

    /// <summary>
    /// UnlockableItemClass.NONE works as a wildcard and filters on status alone; any other class
    /// filters on both class and status.
    /// </summary>
    public async Task<List<DB_ItemInventory>> GetItems(UnlockableItemClass itemClass, UnlockStatus status)
    {
        if (itemClass == UnlockableItemClass.NONE)
        {
            return await connection.QueryAsync<DB_ItemInventory>(DatabaseQueries.GetInventoryItemsByStatus, (int)status);
        }
        return await connection.QueryAsync<DB_ItemInventory>(DatabaseQueries.GetInventoryItemsByClassAndStatus, (int)itemClass, (int)status);
    }

    public async Task<List<DB_BirdToBehaviour>> GetBehavioursForBirdAsync(string birdID)
    {
        return await connection.QueryAsync<DB_BirdToBehaviour>(DatabaseQueries.GetDiscoveredBehavioursForBird, birdID);
    }

    /// <summary>
    /// For each bird definition, check if they have the possible behaviours in the database, if not, create the entries
    /// </summary>
    /// <param name="birdDefinitions"></param>
    /// <returns></returns>
    public async Task CreateBirdBehaviourEntries(List<BirdDefinition> birdDefinitions)
    {
        // Makes sure each bird has a DB_Bird row and that each of its possible behaviours has a
        // DB_Behaviour row. It creates no bird-to-behaviour link rows; DiscoverBehaviourForBird
        // creates those.
        foreach(BirdDefinition bird in birdDefinitions)
        {

            var birdInDatabase = await connection.FindByIdAsync<DB_Bird>(bird.itemID);
            if (birdInDatabase == null)
            {

                // Rarity and class are stored as the string forms of their values, produced by
                // interpolation.
                await connection.InsertAsync(new DB_Bird { 
                    
                    ID_Bird = bird.itemID,
                    Bird_Rarity = $"{bird.rarity}",
                    Bird_Class = $"{bird.birdClass}"
                
                });


            }

            // Try finding behaviours
            foreach (BirdBehaviorType behaviour in bird.possibleBehaviors)
            {
                // Check if it's in the database as a behaviour type
                List<DB_Behaviour>  behaviourResults = await connection.QueryAsync<DB_Behaviour>(DatabaseQueries.GetBehaviourEntryByName, $"{behaviour}");
                // Behaviours are matched by display name, which is the enum value's string form,
                // so a behaviour is shared by every bird that lists it, not stored once per bird.
                DB_Behaviour behaviourInDatabase = behaviourResults.FirstOrDefault();


                if (behaviourInDatabase == null)
                {
                    behaviourInDatabase = new DB_Behaviour { DisplayName = $"{behaviour}" };

                    // The int returned by InsertNewAsync is taken as the new behaviour's ID.
                    int result  = await connection.InsertNewAsync(behaviourInDatabase);
                    behaviourInDatabase.ID_Behaviour = result;

                }

            }


        }
    }

    /// <summary>
    /// Returns true only the first time a bird is recorded with a behaviour. A second call finds
    /// Discovered already 1 and returns false without writing.
    /// </summary>
    public async Task<bool> DiscoverBehaviourForBird(BirdBehaviorType behaviorType, string birdID)
    {
        bool isNewBehaviour = false;
        // Set the entry to discovered or create.

        List<DB_Behaviour> behaviorEntryResults = await connection.QueryAsync<DB_Behaviour>(DatabaseQueries.GetBehaviourEntryByName, $"{behaviorType}");
        DB_Behaviour behaviorEntry = behaviorEntryResults.FirstOrDefault();

        // The behaviour row must already exist, for example from CreateBirdBehaviourEntries;
        // otherwise this logs an error and returns false.
        if (behaviorEntry == null)
        {
            Debug.LogError($"[{this.GetType()}] Did not found the appropoiate behaviour on the database {behaviorType}");
            return isNewBehaviour;
        }
        DB_BirdToBehaviour birdBehaviour = (await connection.QueryAsync<DB_BirdToBehaviour>(DatabaseQueries.GetStatusOfBirdToBehaviour, behaviorEntry.ID_Behaviour, birdID)).FirstOrDefault();
        if (birdBehaviour == null)
        {
            // A missing link row is built with Discovered 0 so that the check below handles it
            // like a stored row that has not been discovered.
            birdBehaviour = new DB_BirdToBehaviour
            {
                FK_ID_Behaviour = behaviorEntry.ID_Behaviour,
                FK_ID_Bird = birdID,
                Discovered = 0
            };
        }


        // If not recorded before in the database
        if (birdBehaviour.Discovered == 0)
        {
            birdBehaviour.Discovered = 1;
            await connection.InsertAsync(birdBehaviour);
            isNewBehaviour = true;

        }
        return isNewBehaviour;
    }
    #endregion


    /// <summary>
    /// Deletes every stored pool row before inserting, so the table only ever holds the latest
    /// roll, and every row shares the same DateRolled.
    /// </summary>
    public async Task SaveDailyPool(Dictionary<BirdDefinition, int> birds, DateTime dateCreated)
    {

        string dateExported = dateCreated.ToString(shortDateFormat);

        await connection.DeleteAllAsync<DB_BirdPool>();

        foreach (KeyValuePair<BirdDefinition, int> bird in birds)
        {

            // Each row maps a bird's itemID to its spawn probability value from the dictionary.
            await connection.InsertNewAsync<DB_BirdPool>(new DB_BirdPool { 

                FK_ID_BirdID = bird.Key.itemID,
                Bird_SpawnProb = bird.Value,
                DateRolled = dateExported

            });
        }
    }

    /// <summary>
    /// Rebuilds the bird-ID-to-probability map saved by SaveDailyPool.
    /// </summary>
    public async Task<SerializedDictionary<string, int>> GetDailyPool()
    {
        SerializedDictionary<string, int> birds = new SerializedDictionary<string, int>();

        List<DB_BirdPool> birdEntries = await connection.GetAllAsync<DB_BirdPool>();

        foreach(DB_BirdPool birdEntry in birdEntries)
        {
            birds.Add(birdEntry.FK_ID_BirdID, birdEntry.Bird_SpawnProb);
        }

        return birds;


    }

    public async Task SavePostCards(PlayerRuntimeData data)
    {

        List<DB_Postcard> cards = new List<DB_Postcard>
        {

        };
        foreach (DB_Postcard item in cards)
        {
            await connection.InsertAsync(item);
        }
    }

    /// <summary>
    /// Converts each item with ToDB_Item and writes all of them in one batch insert.
    /// </summary>
    public async Task InitializeItemsTableAsync(List<UnlockableItem> items)
    {
        List<DB_Item> dB_Items = new List<DB_Item>();
        foreach (UnlockableItem item in items)
        {
            dB_Items.Add(item.ToDB_Item());
        }
        await connection.InsertAllAsync(dB_Items);
    }


    /// <summary>
    /// Builds the runtime data from the given user row and returns it at once, without awaiting
    /// anything.
    /// </summary>
    public PlayerRuntimeData GetPlayerDataFor(DB_User user)
    {
        PlayerRuntimeData data = new PlayerRuntimeData(user);


        Task<List<DB_ItemInventory>> loadedInventory = connection.GetAllAsync<DB_ItemInventory>();
        Task<List<DB_Lifelist>> loadedLifelist = connection.GetAllAsync<DB_Lifelist>();
        Task<List<DB_Milestone>> loadedMissions = connection.GetAllAsync<DB_Milestone>();


        return data;

    }

    /// <summary>
    /// Unity calls this on the component at shutdown. The null check covers a quit before
    /// ConnectAndEnsureUser has opened the connection.
    /// </summary>
    private void OnApplicationQuit()
    {
        if (connection != null)
        {
            connection.Close();
        }
    }

    /// <summary>
    /// Returns only the IDs of the milestones of one type, as stored by the GetMilestonesByType
    /// query.
    /// </summary>
    public async Task<List<string>> GetMilestoneIDsOfType(MilestoneType type)
    {
        List<DB_Milestone> dBMilestones = await connection.QueryAsync<DB_Milestone>(DatabaseQueries.GetMilestonesByType, (int)type);

        List<string> mission_IDs = new List<string>();

        foreach(DB_Milestone milestone in dBMilestones){

            mission_IDs.Add(milestone.ID_Milestone);
        }

        return mission_IDs;
    }

    /// <summary>
    /// Each ID is loaded first and then deleted, one awaited pair per ID.
    /// </summary>
    public async Task DeleteMilestoneProgressFor (List<string> IDs)
    {
        foreach (string id in IDs)
        {
            DB_Milestone instance = await connection.GetByIdAsync<DB_Milestone>(id);
            await connection.DeleteAsync(instance);
        }
    }


    #region USER
    /// <summary>
    /// Uses the first user row in the table, not a lookup by platform ID, and changes only the two
    /// currencies: BottleCaps to SoftCurrency and RainbowCaps to HardCurrency.
    /// </summary>
    public async Task SaveUserData(PlayerRuntimeData playerData)
    {
        DB_User user = (await connection.GetAllAsync<DB_User>()).FirstOrDefault();

        user.SoftCurrency = playerData.BottleCaps;
        user.HardCurrency = playerData.RainbowCaps;

        await connection.InsertAsync(user);


    }

    #endregion

    /// <summary>
    /// Writes rewardValue into RewardObtained on the stored row for this milestone's ID.
    /// </summary>
    public async Task SetMilestoneCompleted(Milestone milestone, int rewardValue = 1)
    {
// set milestone complete
        DB_Milestone instance = await connection.GetByIdAsync<DB_Milestone>(milestone.ID_Milestone);
        instance.RewardObtained = rewardValue;

        await connection.InsertAsync(instance);
    }


    /// <summary>
    /// Reads the stored Date_LastLogin, which ConnectAndEnsureUser sets to the current time on each
    /// connect. For the login before this session, use runtimeData.lastLogin. It returns MinValue
    /// when there is no user or the date does not parse.
    /// </summary>
    public async Task<DateTime> GetDateLastLogin()
    {
        DateTime loginDate = DateTime.MinValue;

        var result = (await connection.GetAllAsync<DB_User>()).FirstOrDefault();

        if (result != null)
        {

            if (DateTime.TryParse(result.Date_LastLogin, out DateTime output))
            {
                
                loginDate = output;
            }
        }
        return loginDate;
    }

    /// <summary>
    /// Takes DateCreated from the first Mission milestone returned, and MinValue when there are
    /// none or the date does not parse.
    /// </summary>
    public async Task<DateTime> GetDateMissionCreation()
    {
        DateTime missionTime = DateTime.MinValue;

        var results = await connection.QueryAsync<DB_Milestone>(DatabaseQueries.GetMilestonesByType, (int)MilestoneType.Mission);

        if (results.Count > 0)
        {
            if (DateTime.TryParse(results.First().DateCreated, out DateTime output))
            {
                missionTime = output;
            }
        }
        return missionTime;

        
    }

    /// <summary>
    /// All pool rows share one DateRolled, so reading the first row is enough; an empty pool gives
    /// MinValue.
    /// </summary>
    public async Task<DateTime> GetDateBirdPool()
    {
        DateTime rolledTimeDate = DateTime.MinValue;

    var result = await connection.GetAllAsync<DB_BirdPool>();

        if(result.Count> 0)
        {
            if (DateTime.TryParse(result.First().DateRolled, out DateTime output))
            {
                rolledTimeDate = output;
            }
        }
        return rolledTimeDate;
    }

    /// <summary>
    /// Does the same conversion as InitializeItemsTableAsync, but inserts each catalogue item with
    /// its own awaited call.
    /// </summary>
    public async Task InitializeItems(UnlockableItemCatalogue catalogue)
    {
        foreach(var item in catalogue.items)
        {
            await connection.InsertAsync(item.ToDB_Item());


            }


        }

    /// <summary>
    /// Checks the life list first, so a discovered bird returns OWNED even though it also has a
    /// DB_Bird row. A bird with only a DB_Bird row is UNLOCKED_BUT_NEW, and one with neither is
    /// LOCKED.
    /// </summary>
    public async Task<int> GetStatusOfBirdByID(string itemID)
    {
        // Look up bird status
      DB_Lifelist DB_LifelistEntry =  await connection.GetByIdAsync<DB_Lifelist>(itemID);

        if (DB_LifelistEntry != null)
        {
            return (int)UnlockStatus.OWNED;
        }
        DB_Bird DB_BirdEntry = await connection.GetByIdAsync<DB_Bird>(itemID);

        if (DB_BirdEntry != null)
        {
            return (int)UnlockStatus.UNLOCKED_BUT_NEW;
        }

        return (int)UnlockStatus.LOCKED;
    }
}

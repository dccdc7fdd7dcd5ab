/*
 * Coordinates player persistence through a BirdseedDBDataProvider found in the scene. Startup is a
 * chain: FriendManager's user-loaded event starts a coroutine that loads profile and inventory,
 * then photos with their textures, then the life list, in that order. It then sets the loaded flag
 * and fires OnDataLoaded, which systems such as the purchase manager wait for. Most writes wrap a
 * provider Task in a coroutine that polls IsCompleted once per frame, so callers don't wait. Reads
 * are awaitable pass-throughs to the provider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using AYellowpaper.SerializedCollections;
using WebSocketSharp;
public class SaveManager : MonoBehaviour
{
    #region Singleton
    private static bool isSaving = false;
    /// <summary>
    /// Assigned in Awake; if several instances exist, the last one to wake is used.
    /// </summary>
    public static SaveManager Instance;
    [SerializeField]
    private DB_User cachedUser;

    [SerializeField]
    private bool userDataIsLoaded;

    public bool UserDataLoaded => userDataIsLoaded;

    [SerializeField]
    private BirdseedDBDataProvider dataProvider;
    #endregion

    #region EventCenter

    /// <summary>
    /// Invoked once, at the end of the load chain; listeners added after that never receive it.
    /// </summary>
    public UnityEvent OnDataLoaded;

    #region ChangedData
    [SerializeField]
    private SerializedDictionary<string, AddOperation> addOperations = new SerializedDictionary<string, AddOperation>();

    [Serializable]
    private class AddOperation
    {
        public Milestone milestone;
        public int AddProgress;
        public MilestoneType MilestoneType;
    }

    #endregion
    #endregion


    #region Initialization
    void Awake()
    {
        Instance = this; 

        // If no provider exists in the scene this is null, and every data call below would throw.
        dataProvider = FindFirstObjectByType<BirdseedDBDataProvider>();
    }

    void Start()
    {
        // Subscribing in Start instead of Awake requires FriendManager.Instance to be assigned by
        // this point.
        FriendManager.Instance.OnUserLoaded.AddListener(OnUserLoaded);
    }


    void OnUserLoaded()
    {
        // We no longer need to listen for the event, it has fired
        FriendManager.Instance.OnUserLoaded.RemoveListener(OnUserLoaded);

        // This only catches exceptions thrown while starting the coroutine. Exceptions raised
        // inside later iterations of LoadPlayerDataCoroutine are not caught here.
        try
        {
            StartCoroutine(LoadPlayerDataCoroutine(FriendManager.Instance.PlatformID, FriendManager.Instance.DisplayName));
        }
        catch (Exception e)
        {
            userDataIsLoaded = false;
            return;
        }
    }
    #endregion

    void LateUpdate()
    {
        int i = addOperations.Count;
    }

    #region Reset Data
    public void ResetDatabaseAndRestart() => StartCoroutine(ResetPlayerData());


    IEnumerator ResetPlayerData()
    {
        Task resetTask = dataProvider.ResetDatabase();

        // Polling lets a plain coroutine wait on a Task without blocking the main thread.
        while (!resetTask.IsCompleted)
            yield return null;

        Debug.Log($"[{GetType()}] Data erased", this);
        // Restart only happens after the erase task completes, so the new session reads an empty
        // database.
        FindFirstObjectByType<BirdSeedGameManager>().RestartApplication();
    }
    #endregion
    #region DATA I/O: User Data

    private IEnumerator LoadPlayerDataCoroutine(string platformId, string displayName)
    {
        // If this task faults, reading Result below throws and the coroutine stops, so
        // OnDataLoaded is never invoked.
        Task<PlayerRuntimeData> loadTask = dataProvider.ConnectAndEnsureUser(platformId, displayName);
        while (!loadTask.IsCompleted)
            yield return null;

        Debug.Log($"[SaveManager] Runtime data loaded. Player has {loadTask.Result.OwnedItems.Count} items.");

        // A. Load Inventory/Profile
        PlayerDataManager.Instance.GetLocalPlayer().LoadPlayerData(loadTask.Result);


        // B. Load Photos
        var taskPhoto = InitializePhotoData();
        while (!taskPhoto.IsCompleted)
            yield return null;

        // Photos are added only after every texture has loaded, because InitializePhotoData awaits
        // each file in turn.
        foreach (PhotoData photo in taskPhoto.Result)
            PlayerDataManager.Instance.GetLocalPlayer().AddDisplayPhotoData(photo);

        // C. Load LifeList
        Task<List<DB_Lifelist>> taskLifelist = dataProvider.GetDiscoveredBirdsAsync();
        while (!taskLifelist.IsCompleted) yield return null;

        // The life list loads last, after inventory and photos are in place on the local player.
        PlayerDataManager.Instance.GetLocalPlayer().HandleLifeListLoaded(taskLifelist.Result);

        // The flag is set before the event so listeners that check UserDataLoaded see true.
        userDataIsLoaded = true;
        OnDataLoaded.Invoke();

        yield break;
    }

    #endregion

    #region Display Photo Handling

    public async Task<List<PhotoData>> InitializePhotoData()
    {
        List<PhotoData> photoDatas = new List<PhotoData>();

        List<DB_PhotoData> dbPhotos = await dataProvider.GetAllPhotos();
        Debug.Log($"[{GetType()}] dbPhotos {dbPhotos.Count}", this);


        // Textures load one after another, so total time grows with the photo count.
        foreach (var dbPhoto in dbPhotos)
        {
            PhotoData loopPhoto = new PhotoData(dbPhoto);
            // A photo with an empty FilePath or a missing file gets the shared default texture
            // instead of a file read.
            loopPhoto.PhotoTexture = await LoadImageAsync(loopPhoto);
            photoDatas.Add(loopPhoto);
        }

        return photoDatas;
    }
    #endregion
    #region  DATA I/O: Player Savedata/Inventory

    public void SaveAllData(PlayerRuntimeData playerData)
    {
        StartCoroutine(SaveAllDataRoutine(playerData));
    }

    public IEnumerator SaveAllDataRoutine(PlayerRuntimeData playerData)
    {
        // The three saves run in sequence, and each starts only after the previous task completes.
        // A failed task still counts as completed, so later saves still run.
        Task t_save = dataProvider.SaveInventory(playerData);
        while (!t_save.IsCompleted) yield return null;

        t_save = dataProvider.SaveLifelistProgress(playerData);
        while (!t_save.IsCompleted) yield return null;

        t_save = dataProvider.SaveUserData(playerData);
        while (!t_save.IsCompleted) yield return null;

        Debug.Log($"[{GetType()}] All Data saved", this);
    }

    #endregion


    #region  Save Photo

    public void SavePhoto(PhotoData photoData)
    {
        StartCoroutine(SavePhotoRoutine(photoData));
    }

    IEnumerator SavePhotoRoutine(PhotoData photoData)
    {
        // The PNG is written first so that FilePath and dimensions are set before the record is
        // saved. If the write fails, the record is saved with the FilePath the photo already had.
        Task textureSaveTask = SavePhotoToPngAsync(photoData);
        while (!textureSaveTask.IsCompleted)
            yield return null;

        Task<int> asyncTask = dataProvider.SaveNewPhoto(photoData);
        while (!asyncTask.IsCompleted)
            yield return null;

        // The provider returns the new row's ID, which later lookups such as GetPhotoByDatabaseID
        // use.
        photoData.ID_Database = asyncTask.Result;

        PlayerDataManager.Instance.GetLocalPlayer().TriggerInventoryUpdate();
    }

    public async Task SavePhotoToPngAsync(PhotoData photoData)
    {
        // EncodeToPNG needs a texture readable on the CPU and runs on the main thread before the
        // first await.
        byte[] pngData = photoData.PhotoTexture.EncodeToPNG();
        string filePath = PhotoFilePathGenerator();


        try
        {
            // FilePath and size are set only after the bytes are written, so a failed write leaves
            // them as they were.
            await File.WriteAllBytesAsync(filePath, pngData);
            photoData.FilePath = filePath;
            photoData.PhotoWidth = photoData.PhotoTexture.width;
            photoData.PhotoHeight = photoData.PhotoTexture.height;

        }
        catch (Exception e)
        {
            // Log any exceptions that occur to the Unity console
            Debug.LogError($"[{GetType()}] Exception while trying to save file {e}", this);
        }

    }

    string PhotoFilePathGenerator()
    {
        // Local time with one-second resolution and a unique suffix, giving a name shaped like
        // year-month-day_hour-minute-second_id.png, so photos saved in the same second keep
        // their own files.
        string fileName = $"{DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss")}_{Guid.NewGuid():N}.png";
        // Application.persistentDataPath survives app restarts, which LoadImageAsync relies on
        // when reading the file back.
        return Path.Combine(Application.persistentDataPath, fileName);
    }


    #endregion

    #region  Delete Photo

    public void DeletePhoto(int id)
    {
        StartCoroutine(DeletePhotoRoutine(id));
    }

    IEnumerator DeletePhotoRoutine(int id)
    {
        Task asyncTask = dataProvider.DeletePhotoByID(id);

        // Poll
        while (!asyncTask.IsCompleted)
            yield return null;

        // The inventory refreshes only after the database delete completes.
        PlayerDataManager.Instance.GetLocalPlayer().TriggerInventoryUpdate();
    }


    #endregion

    #region DailyMissions

    public async Task<int> GetProgressForMilestone(string MilestoneID) => await dataProvider.GetProgressForMilestone(MilestoneID);

    public Coroutine CreateDailyMilestone(string id, string additionalData)
    {
        return StartCoroutine(CreateDailyMissionRoutine(id, additionalData));
    }

    public async Task<DB_Milestone> GetMilestoneDataForID(string id) {
        return await dataProvider.GetMilestoneDataWithID(id);
    }

   

    IEnumerator CreateDailyMissionRoutine(string id, string additionalData)
    {
        Task createTask = dataProvider.CreateDailyMilestone(id, additionalData);
        while (!createTask.IsCompleted)
            yield return null;
    }



    /// <summary>
    /// Sets the progression for the given milestone in the Database
    /// </summary>

    public async Task<DB_Milestone> SetProgressForMilestoneAsync(string MilestoneID, int targetProgress, MilestoneType milestoneType = MilestoneType.Progression, string additionalData = "") =>
        await dataProvider.SetProgressForMilestone(MilestoneID, targetProgress, additionalData, milestoneType);

    public async Task<List<string>> GetMilestoneIDsOfType(MilestoneType type)
    {
        return await dataProvider.GetMilestoneIDsOfType(type);
    }

    public async Task DeleteMilestonesByID(List<string> milestoneIDs)
    {
        await dataProvider.DeleteMilestoneProgressFor(milestoneIDs);
    }

    public void SetRewardClaimed(Milestone milestone)
    {
        StartCoroutine(SetMilestoneRewardClaimedRoutine(milestone));
    }

    IEnumerator SetMilestoneRewardClaimedRoutine(Milestone milestone)
    {
        // The milestone is marked completed with the value 1 passed to the provider.
        Task asyncTask = dataProvider.SetMilestoneCompleted(milestone, 1);

        while (!asyncTask.IsCompleted)
            yield return null;
    }
    #endregion

    #region Bird Behaviour Persistence

    public void CreateBirdBehaviourEntries(List<BirdDefinition> birdDefinitions)
    {
        StartCoroutine(SaveBehaviourRoutine(birdDefinitions));
    }

    IEnumerator SaveBehaviourRoutine(List<BirdDefinition> birdDefinitions)
    {
        Task asyncTask = dataProvider.CreateBirdBehaviourEntries(birdDefinitions);

        while (!asyncTask.IsCompleted)
            yield return null;
    }

    /// <summary>
    /// Reads the date the stored pool was rolled.
    /// </summary>
    public async Task<DateTime> GetBirdPoolDate()
    {
        return await dataProvider.GetDateBirdPool();
    }

    public void SaveDailyPool(SerializedDictionary<BirdDefinition, int> birds, DateTime dateCreated)
    {
        StartCoroutine(SavePoolRoutine(birds, dateCreated));
    }

    IEnumerator SavePoolRoutine(SerializedDictionary<BirdDefinition, int> birds, DateTime dateCreated)
    {
        Task asyncTask = dataProvider.SaveDailyPool(birds, dateCreated);

        while (!asyncTask.IsCompleted)
            yield return null;
    }

    public async Task<SerializedDictionary<string, int>> GetDailyPool()
    {
        return await dataProvider.GetDailyPool();
    }


    #endregion


    #region LifeList
    public void DiscoverBird(BirdDefinition birdDefinition)
    {
        StartCoroutine(DiscoverBirdRoutine(birdDefinition));
    }

    IEnumerator DiscoverBirdRoutine(BirdDefinition birdDefinition)
    {
        // Discovery time uses local time, not UTC.
        Task tsk = dataProvider.DiscoverBird(birdDefinition.itemID, DateTime.Now);

        while (!tsk.IsCompleted)
            yield return null;
    }

    public async Task<List<string>> GetDiscoveredBirdIDs()
    {
        return await dataProvider.GetDiscoveredBirdsIDAsync();
    }

    public async Task<int> GetStatusOfBird(string itemID)
    {
        return await dataProvider.GetStatusOfBirdByID(itemID);
    }


    #endregion

    #region Dates
    public async Task<DateTime> GetLastLoginDate()
    {
        return await dataProvider.GetDateLastLogin();
    }

    public async Task<DateTime> GetMissionCreationDate()
    {
        return await dataProvider.GetDateMissionCreation();
    }

    #endregion
    #region File/Image Handling
    // ────────────────────────────────────────────── PUBLIC API ──────────────────────────────────────────────
    /// <summary>
    /// Asynchronously load a PNG/JPG at <paramref name="filePath"/> into a new Texture2D.
    /// Returns null on failure.
    /// </summary>
    [Obsolete]
    public async Task<Texture2D> GetTextureFromFilePath(string filePath)
    {
        // Blank paths and missing files return null before any read is tried.
        if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
        {
            Debug.LogWarning($"[{GetType()}] File not found: {filePath}");
            return null;
        }

        try
        {
            // Disk I/O off the main thread
            byte[] bytes = await File.ReadAllBytesAsync(filePath);

            // Give Unity one frame to breathe (optional, keeps frame-rate smooth)
            await Task.Yield();

            // The 2x2 size is a placeholder; LoadImage replaces it with the decoded image's size.
            var tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            // LoadImage auto-decodes PNG/JPG/etc. and resizes if needed
            if (!tex.LoadImage(bytes, /*markNonReadable:*/ false))
            {
                UnityEngine.Object.Destroy(tex);
                Debug.LogError($"[{GetType()}] Failed to decode image at: {filePath}");
                return null;
            }

            tex.name = Path.GetFileNameWithoutExtension(filePath);
            return tex;
        }
        catch (Exception ex)
        {
            Debug.LogError($"[{GetType()}] Exception while loading texture from '{filePath}': {ex}");
            return null;
        }
    }

    [Obsolete]
    public Texture2D LoadImage(PhotoData mPhotoData)
    {
        // A photo whose file is missing gives null, so the caller falls back to its own texture.
        if (!File.Exists(mPhotoData.FilePath))
            return null;

        // The stored width and height are only initial values; LoadImage resizes the texture to
        // the file's real size.
        Texture2D Tex2D = new Texture2D(mPhotoData.PhotoWidth, mPhotoData.PhotoHeight);
        byte[] fileData = File.ReadAllBytes(mPhotoData.FilePath);
        Tex2D.LoadImage(fileData);

        return Tex2D;
    }

    /// <summary>
    /// A photo without a path or whose file is missing gets the shared default texture.
    /// </summary>
    public async Task<Texture2D> LoadImageAsync(PhotoData mPhotoData)
    {
        // If the default asset is not a Texture2D, the as cast returns null.
        if (mPhotoData.FilePath.IsNullOrEmpty() || !File.Exists(mPhotoData.FilePath))
            return UIDefaults.Instance.DefaultPhotoTexture as Texture2D;

        Texture2D Tex2D = new Texture2D(mPhotoData.PhotoWidth, mPhotoData.PhotoHeight);

        byte[] fileData = await File.ReadAllBytesAsync(mPhotoData.FilePath);
        Tex2D.LoadImage(fileData);

        return Tex2D;
    }

    public async Task<List<PhotoData>> GetPhotosOfBird(BirdDefinition birdDefinition, PhotoSearchOptions options = PhotoSearchOptions.All)
    {
        List<PhotoData> photos = new List<PhotoData>();
        List<DB_PhotoData> dbPhotos = new();

        // Any other option value leaves dbPhotos empty, so the result is an empty list.
        switch (options)
        {
            case PhotoSearchOptions.All:
                Debug.Log($"[{GetType()}] Seacrhing for ALL photos of {birdDefinition.DisplayName}", this);
                dbPhotos = await dataProvider.GetAllPhotosForBird(birdDefinition.itemID);
                break;
            case PhotoSearchOptions.HighScore:
                Debug.Log($"[{GetType()}] Seacrhing for HS photos of {birdDefinition.DisplayName}", this);
                dbPhotos = await dataProvider.GetHighestScorePhotoOfBird(birdDefinition.itemID);
                break;
            case PhotoSearchOptions.MostRecent:
                Debug.Log($"[{GetType()}] Seacrhing for recent photos of {birdDefinition.DisplayName}", this);
                dbPhotos = await dataProvider.GetMostRecentPhotoOfBird(birdDefinition.itemID);
                break;
        }

        foreach (DB_PhotoData photoData in dbPhotos)
        {
            // Database rows are matched to PhotoData already loaded into the local inventory. Rows
            // with no loaded match are dropped, so the count can be lower than the query's.
            PhotoData photo = PlayerDataManager.Instance.GetLocalPlayer().GetPhotoByDatabaseID(photoData.ID_PhotoData);

            if (photo != null)
                photos.Add(photo);

        }
        Debug.Log($"[{GetType()}] Found {photos.Count}", this);

        return photos;
    }
    #endregion
    #region ItemInventory
    public async Task<List<DB_ItemInventory>> GetItemsTypeAndStatus(UnlockableItemClass itemClass, UnlockStatus status)
    {
        return await dataProvider.GetItems(itemClass, status);
    }

    public async Task InitializeItems(UnlockableItemCatalogue catalogue)
    {
        await dataProvider.InitializeItems(catalogue);
    }


    public void SaveInventoryData()
    {
        StartCoroutine(SaveInventoryRoutine());
    }


    IEnumerator SaveInventoryRoutine()
    {
        // The inventory snapshot is taken as soon as StartCoroutine runs this routine, because the
        // body runs up to its first yield right away.
        Task asyncTask = dataProvider.SaveInventory(PlayerDataManager.Instance.GetLocalPlayer().GetDataToSave());

        while (!asyncTask.IsCompleted)
            yield return null;
    }

    public string GetErrorCode() => "Error 001";


    #endregion


}

/*
 * Drives startup: Awake finds scene services and subscribes to connection events, and Start waits
 * for the start prompt or a delay before playing the logo. When the logo ends, the code waits for
 * save data for up to MaxLoadTime and reads the tutorial milestone. It then either runs the
 * tutorial or goes straight to OnTutorialCompleted, which starts InitializeGameSystemsRoutine in
 * single mode. Separately, SaveManager's data-loaded event grants default items, applies inventory
 * field guides to BirdManager's base pool and loads the daily bird pool. Session-ready events
 * spawn networked objects and the handheld camera, and a mode change runs game-system
 * initialization again; demo builds add a play timer and an end screen.
 */
using Fusion;
using Fusion.Sockets;
using Meta.XR.MultiplayerBlocks.Fusion;
using Meta.XR.MultiplayerBlocks.Shared;
using Oculus.Interaction;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

public class BirdSeedGameManager : MonoBehaviour
{
    [SerializeField] private bool startGameInOnlineMode;
    [SerializeField] private bool showTutorial = true;
    [SerializeField] private float logoStartDelay = 2.0f;

    /// <summary>
    /// Seconds SlowLoadingRoutine waits for save data before showing an error notice and letting
    /// startup continue.
    /// </summary>
    public float MaxLoadTime = 20f;
    [SerializeField] private NetworkSessionCoordinator sessionCoordinator;

    [SerializeField] private Milestone tutorialCompletedMilestone;
    private TutorialDirector tutorial;
    [SerializeField]private const string tutorialKey = "TutorialCompleted";

    [SerializeField] private List<UnlockableItem> itemsUnlockedByDefault = new List<UnlockableItem>();
    [SerializeField] private SessionToken token;
    public SessionToken SessionToken
	{
        get { return token; }
	}

    private GameObject handheldCamera;
    [SerializeField]private UnlockableItem HandheldCameraDef;

    [SerializeField] private bool _isDemo;
    [Header("DEMO ONLY")]
    [SerializeField] private float _freeDemoTime = 300.0f;
    [SerializeField] private float _autoRestartTime = 60.0f;

    [SerializeField] private bool makeLensDetachable = true;
    [SerializeField] private float timeToLogin = 5.0f;

    [SerializeField] private StartPromptController startPrompt;

    /// <summary>
    /// Spawned one after another on the runner each time a session becomes ready, before the
    /// handheld camera is fetched.
    /// </summary>
    [SerializeField] private NetworkObject[] joinRoomObjects;
    public UnityEvent OnGameStarted;
    public UnityEvent OnDemoEnded;

    public UnityEvent OnLocalDataLoaded;
    public UnityEvent OnWebDataLoaded;
    private bool logoStarted = false;
    [SerializeField] private AvatarSpawnerFusion avatarSpawnerFusion;
    private BirdseedConnectionService connectionService;
    private NetworkRunner activeRunner;
    private LogoController logoController;
    private NetworkSessionCoordinator net;

    private void Awake()
    {
        // These lookups replace any Inspector value for startPrompt and avatarSpawnerFusion with
        // the first matching object found in the scene, or null if there is none.
        startPrompt = FindFirstObjectByType<StartPromptController>();
        tutorial = FindFirstObjectByType<TutorialDirector>();
        logoController = FindFirstObjectByType<LogoController>();
        avatarSpawnerFusion = FindFirstObjectByType<AvatarSpawnerFusion>();
        // A BirdseedConnectionService has to be in the scene. Its events are hooked here in Awake,
        // so a session that becomes ready during startup is still handled.
        connectionService = FindFirstObjectByType<BirdseedConnectionService>();
        connectionService.OnSessionReady += HandleSessionReady;
        connectionService.OnError += HandleConnectionError;
    }
    void Start()
    {
        // SaveManager.Instance must already be set when Start runs; HandleDataLoaded starts the
        // daily-pool loading path.
        SaveManager.Instance.OnDataLoaded.AddListener(HandleDataLoaded);
        if (demoFinalScreen)
        {
            demoFinalScreen.SetActive(false);
        }

        if (startPrompt != null)
        {
            // The logo starts in one of three ways: when the prompt completes, after
            // logoStartDelay seconds, or right away when the delay is zero or less.
            startPrompt.onCompleted.AddListener(StartLogo);
        }
        else
        {
            if (logoStartDelay>0)
            {
                Invoke(nameof(StartLogo),logoStartDelay);
            }
            else
            {
                StartLogo();
            }
        }
    }

    public void StartLogo()
    {
        // The logoStarted flag makes repeated prompt completions or an extra call start the logo
        // only once.
        if (logoStarted)
        {
            return;
        }
        logoStarted = true;
        
        if (startPrompt != null)
        {
            startPrompt.onCompleted.RemoveListener(StartLogo);
        }

        // Without a LogoController, HandleLogoCompleted is never called, so the tutorial and
        // game-start sequence does not begin from here.
        if (logoController != null)
        {
            logoController.OnLogoCompleted.AddListener(HandleLogoCompleted);
            logoController.StartLogo();
        }
    }

    public void HandleLogoCompleted()
    {
        // The listener is removed first, so a later logo completion does not start the routine a
        // second time.
        logoController.OnLogoCompleted.RemoveListener(HandleLogoCompleted);
        StartCoroutine(LogoCompletedRoutine());
    }

    private IEnumerator LogoCompletedRoutine()
    {
        // After the wait, the routine continues whether or not data arrived;
        // GetTutorialCompletedState then only logs an error.
        if (!SaveManager.Instance.UserDataLoaded)
        {
            yield return SlowLoadingRoutine();
        }

        var taskGetCompletedStatus = GetTutorialCompletedState();

        // The task is polled once per frame because a coroutine cannot await it.
        while (taskGetCompletedStatus.IsCompleted == false)
        {
            yield return null;
        }
        
        // The tutorial runs only when the stored milestone progress is below ProgressNeeded.
        showTutorial = !taskGetCompletedStatus.Result;

        if (FindFirstObjectByType<AvatarEntity>() == null)
        {
            Debug.Log($"[{GetType()}] Avatar is not spawned by the time the logo is gone. Review",this);   
        }
        
        if (showTutorial)
        {
            StartTutorial();
        }
        else
        {
            OnTutorialCompleted();
        }
    }
    /// <summary>
    /// Each spawn is awaited before the next one starts, so objects come up in array order.
    /// </summary>
    private async Task SpawnNetObjects(NetworkRunner runner)
    {
        foreach (var item in joinRoomObjects)
        {
            await runner.SpawnAsync(item);
        }
    }
    [SerializeField] private UnlockableItem cameraItem;
    [SerializeField] private UnlockableItem firstLens;

    private IEnumerator SlowLoadingRoutine()
    {
        Debug.Log($"[{GetType()}] Save data taking a while longer", this);
        NotificationSystem.Show(new NotificationData("Getting things ready..."));

        var le_timerTime = 0f;

        // Adds each frame's deltaTime until the data arrives or the total reaches MaxLoadTime;
        // with 20, about twenty seconds of frames pass before the error notice.
        while (SaveManager.Instance.UserDataLoaded == false && le_timerTime < MaxLoadTime)
        {
            le_timerTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        if (le_timerTime >= MaxLoadTime)
        {
            NotificationSystem.Show(new NotificationData("There seems to be an issue with your save Data : " + SaveManager.Instance.GetErrorCode()));
        }
    }

    public void StartTutorial()
    {
        StartCoroutine(StartTutorialRoutine());
    }

    private IEnumerator StartTutorialRoutine()
    {
        // The completion listener is added before the tutorial starts. Progress is reset to 0 and
        // free photos are turned on for the tutorial's length, then the tutorial starts a frame
        // later.
        tutorial.onTutorialCompleted.AddListener(OnTutorialCompleted);
        SetTutorialState(false);
        PlayerDataManager.Instance.GetLocalPlayer().SetFreePhotos(true);
        yield return null;
        tutorial.StartFromBeginning();
    }
    

    /// <summary>
    /// Reached either from the tutorial event or directly when the tutorial is already done. It
    /// stores progress 1, turns free photos off and starts daily milestones, then starts
    /// single-mode initialization through ShowPatchnotes.
    /// </summary>
    public void OnTutorialCompleted()
    {
        if (tutorial)
        {
            tutorial.onTutorialCompleted.RemoveListener(OnTutorialCompleted);
        }

        SetTutorialState(true);
        PlayerDataManager.Instance.GetLocalPlayer().SetFreePhotos(false);
        MilestoneManager.Instance.StartTrackingDailyMilestones();
        ShowPatchnotes();
        // The coroutine started above has already run up to its first yield by the time this flag
        // is set.
        gameInitialized = true;
    }

    private void ShowPatchnotes()
    {
        // Goes straight to completion, so initialization starts in the same call.
        OnShowPatchnotesCompleted();
    }

    private void OnShowPatchnotesCompleted()
    {
        StartCoroutine(InitializeGameSystemsRoutine(BirdseedConnectionService.Mode.Single,BirdseedConnectionService.Mode.Single));
    }

    private void HandleDataLoaded()
    {
        StartCoroutine(OnPlayerDataLoadedRoutine());
    }
    
    /// <summary>
    /// Default items are added to the inventory each time data loads. Inventory field guides are
    /// then applied to the base pool before LoadDailyPoolTask, so a freshly rolled daily pool uses
    /// their probabilities. Inventory is saved once the pool task finishes.
    /// </summary>
    private IEnumerator OnPlayerDataLoadedRoutine()
    {
        Debug.Log($"[{GetType()}] Data completed loading at: {Time.time}", this);

        var localPlayer = PlayerDataManager.Instance.GetLocalPlayer();

        foreach (var item in itemsUnlockedByDefault)
        {
            localPlayer.AddElementToInventory(item);
        }

        foreach (var item in localPlayer.GetInventoryItems())
        {
            if(item is FieldGuide)
            {
                BirdManager.Instance.ModifyBasePoolProbability(item as FieldGuide);
            }
        }
        //Add the field guides from the inventory to the pool. 

        var lastLoginTask = SaveManager.Instance.GetBirdPoolDate();

        // A coroutine polls each async SaveManager and BirdManager task once per frame until it
        // completes.
        while (lastLoginTask .IsCompleted == false)
        {
            yield return null;
        }

        var le_lastLoginDate = lastLoginTask.Result;
        
        // LoadDailyPoolTask reuses the stored pool when it was rolled today and makes a new one
        // otherwise.
        var loadDailyPoolTask = BirdManager.Instance.LoadDailyPoolTask(le_lastLoginDate);

        while (!loadDailyPoolTask.IsCompleted)
        {
            yield return null;
        }
        SaveManager.Instance.SaveInventoryData();
        
        Debug.Log($"[{GetType()}]Bird Pool finished loading: {Time.time}", this);
    }
    #region Network
    private void HandleSessionReady(BirdseedConnectionService.Mode current, BirdseedConnectionService.Mode previous, NetworkRunner runner, string roomCode)
    {
        activeRunner = runner;
        // Network objects and the camera are spawned on every ready session, including the first
        // one.
        StartCoroutine(JoinedRoomRoutine(runner));
        
        // On the first connection, game systems are started by the logo and tutorial path instead
        // of here.
        if (previous == BirdseedConnectionService.Mode.None)
        {
            return;
        }

        if (current == BirdseedConnectionService.Mode.Shared)
        {
            NotificationSystem.Show(new NotificationData
            {
                Message = $" Remote Session Started",
                NotificationSource = NotificationSource.journal,
                Duration = 5f
            });
        }

        // Later session changes start initialization again with both modes, so the journal tab is
        // reset only for single-to-single.
        StartCoroutine(InitializeGameSystemsRoutine(current, previous));
    }

    private void HandleSessionEnded()
    {
        NotificationSystem.Show(new NotificationData
        {
            Message = " Session Ended",
            NotificationSource = NotificationSource.journal,
            Duration = 5f
        });
    }

    private void HandleConnectionError(string message)
    {
        NotificationSystem.Show(new NotificationData
        {
            Message = $"Error connecting: {message}",
            NotificationSource = NotificationSource.journal,
            Duration = 10f
        });
    
    }

    public void OnJoinedRoom()
    {
    }

    private IEnumerator JoinedRoomRoutine(NetworkRunner runner)
    {
        var spawnTask = SpawnNetObjects(runner);

        while (!spawnTask.IsCompleted)
        {
            yield return null;
        }

        // The camera is fetched only after all join-room objects have spawned.
        yield return SpawnCameraRoutine();
    }
    #endregion

    public void InitializeGameSystems(BirdseedConnectionService.Mode current, BirdseedConnectionService.Mode previous)
	{
        StartCoroutine(InitializeGameSystemsRoutine(current, previous));
	}

    /// <summary>
    /// Turns free photos off, raises OnGameStarted and moves the camera to the Interactive spawn
    /// point; that move needs the camera to be spawned already, or it only logs an error. Then it
    /// opens the journal, found even if inactive, and waits one frame before checking unlocks.
    /// Finally it sets lens grabbing and starts bird spawning.
    /// </summary>
    private IEnumerator InitializeGameSystemsRoutine(BirdseedConnectionService.Mode current, BirdseedConnectionService.Mode previous)
    {
        PlayerInventory localPlayer = PlayerDataManager.Instance.GetLocalPlayer();
        localPlayer.SetFreePhotos(false);

        OnGameStarted.Invoke();

        MoveCameraTo(TutorialStepType.Interactive);

        Menu_Journal journal = FindFirstObjectByType<Menu_Journal>(FindObjectsInactive.Include);
        journal.SetJournalOpen(true);
        yield return null;
        journal.EvaluateUnlocks();

        if (current == BirdseedConnectionService.Mode.Single && previous == BirdseedConnectionService.Mode.Single)
        {
            journal.SetTabSelected(0);
        }

        MakeLensesDetachable(makeLensDetachable);
        FindFirstObjectByType<BirdSpawnManager>().StartSpawning();

        if (_isDemo)
        {
            // Removing before adding keeps exactly one HandleDemoEnd subscription when this
            // routine runs again after a session change.
            localPlayer.GetCallbackManager().OnNoPhotosLeft.RemoveListener(HandleDemoEnd);
            localPlayer.GetCallbackManager().OnNoPhotosLeft.AddListener(HandleDemoEnd);
            // Started by name so that StopCoroutine in HandleDemoEnd and HandleDemoRestart can
            // cancel it through demoRoutine; a later session change keeps the first timer.
            if (demoRoutine == null)
                demoRoutine = StartCoroutine("FreeDemoTime");
        }
    }

    public async Task<bool> GetTutorialCompletedState()
    {

        if (!SaveManager.Instance.UserDataLoaded)
        {
            Debug.LogError($"Data not loaded yet...",this);
        }

        // Completion means progress at or above ProgressNeeded. SetTutorialState writes 1 for
        // done, so that only counts as complete when ProgressNeeded is at most 1.
        var le_milestoneProgress = await MilestoneManager.Instance.GetProgressForMilestone(tutorialCompletedMilestone);
        return le_milestoneProgress>= tutorialCompletedMilestone.ProgressNeeded;
    }
    
    public void SetTutorialState(bool completed)
    {
        MilestoneManager.Instance.SetProgressForMilestone(tutorialCompletedMilestone,completed ? 1 : 0, MilestoneType.Progression);
    }

    public async Task SpawnCamera()
    {
        // Starts the coroutine and returns at once, so the returned task finishes before the
        // camera exists.
        StartCoroutine(SpawnCameraRoutine());

    }

    private IEnumerator SpawnCameraRoutine()
    {
        // The camera and then the first lens are requested from RuntimeInventoryManager for the
        // local player, each polled until ready.
        var asyncTask = RuntimeInventoryManager.Instance.GetInventoryItem(PlayerDataManager.Instance.GetLocalPlayerRef(), cameraItem);

        while (!asyncTask.IsCompleted)
        {
            yield return null;
        }

        handheldCamera = asyncTask.Result;

        var lensTask =RuntimeInventoryManager.Instance.GetInventoryItem(PlayerDataManager.Instance.GetLocalPlayerRef(), firstLens);

        while (!lensTask.IsCompleted)
        {
            yield return null;
        }

        var lens = lensTask.Result;

        PlayerInventory le_localPlayer = PlayerDataManager.Instance.GetLocalPlayer();
        handheldCamera.GetComponent<HandheldCamera>().SetPlayerReference(le_localPlayer);

        yield return null;

        // The overrides make the lens's snap interactor always choose the camera's snap point and
        // always select it, and lens grabbing is turned off. MakeLensesDetachable later sets
        // CanBeGrabbed again on objects that also carry CameraModifier_Lens.
        SnapInteractor lensSlot = lens.GetComponentInChildren<SnapInteractor>();
        SnapInteractable lensGrabber = handheldCamera.GetComponentInChildren<SnapInteractable>();

        lensSlot.SetComputeCandidateOverride(() => { return lensGrabber;  },true);
        lensSlot.SetComputeShouldSelectOverride(() => { return true ;  }, true);

        lens.GetComponent<CustomGrabbable>().CanBeGrabbed(false);
    }

    public void MoveCameraTo(TutorialStepType stepType)
    {
        if (handheldCamera == null)
        {
            Debug.LogError($"[{GetType()}] No camera in scene",this);
            return;
        }

        HandheldCamera le_handheldCamera = handheldCamera.GetComponent<HandheldCamera>();

        // A camera held by the player is left where it is.
        if (le_handheldCamera.IsGrabbed)
        {
            return;
        }

        le_handheldCamera.OnCameraDataUpdated.Invoke();
        // Uses the tutorial's spawn point for the step, so a TutorialDirector must have been found
        // in Awake.
        handheldCamera.transform.position = tutorial.GetSpawnPointOf(stepType).position;
        handheldCamera.transform.rotation = tutorial.GetSpawnPointOf(stepType).rotation;
    }
    [System.Obsolete]
    public void SpawnAvatarIfMissing()
    {
        Debug.Log($"[{GetType()}] Spawning Avatar", this);
        if (FindFirstObjectByType<AvatarEntity>() == null)
        {
            avatarSpawnerFusion.SpawnAvatar();
        }
    }

    #region Heavy Room Stuff

    public void MakeLensesDetachable(bool detachable)
    {
        // Gathers active lens objects in no particular order and sets grabbing only on those that
        // have a CustomGrabbable.
        CameraModifier_Lens[] lenses = FindObjectsByType<CameraModifier_Lens>(FindObjectsSortMode.None);
        foreach (CameraModifier_Lens lens in lenses)
        {
            if (lens.TryGetComponent(out CustomGrabbable grabbable))
            {
                grabbable.CanBeGrabbed(detachable);
            }
        }
    }
    #endregion

    #region DEMO ONLY METHODS

    /// <summary>
    /// Waits one frame, then _freeDemoTime seconds (300 by default), before ending the demo.
    /// </summary>
    private IEnumerator FreeDemoTime()
    {
        yield return null;

        yield return new WaitForSeconds(_freeDemoTime);
        HandleDemoEnd();
    }

    /// <summary>
    /// Reached from the timer or from OnNoPhotosLeft. It stops the running demo coroutine, shows
    /// the end screen and, with _autoRestart set, stores the countdown in demoRoutine.
    /// </summary>
    public void HandleDemoEnd()
    {
        OnDemoEnded.Invoke();
        if (demoRoutine != null)
        {
            StopCoroutine(demoRoutine);
        }
        demoFinalScreen.SetActive(true);

        if(_autoRestart)
        {
            demoRoutine = StartCoroutine("PostEndScreenCountdown");
        }
    }

    private IEnumerator PostEndScreenCountdown()
    {
        yield return null;

        // Counts fixedDeltaTime once per physics step; with 60 seconds and a 0.02 step this takes
        // about 3001 steps.
        for (float i = 0; i <= _autoRestartTime; i+=Time.fixedDeltaTime)
        {
            yield return new WaitForFixedUpdate();
        }

        HandleDemoRestart();
    }
    public void HandleDemoRestart()
    {
        // Stops whichever coroutine demoRoutine currently holds, either the free-time timer or the
        // countdown.
        if (demoRoutine != null)
        {
            StopCoroutine(demoRoutine);
        }
    }
    #endregion


    /// <summary>
    /// Holds the active demo coroutine so that HandleDemoEnd and HandleDemoRestart can stop it.
    /// </summary>
    private Coroutine demoRoutine;
    [SerializeField] private GameObject demoFinalScreen;
    [SerializeField] private bool _autoRestart;

    private bool gameInitialized;

    public void RestartApplication()
    {
        StartCoroutine(RestartRoutine());
    }

    IEnumerator RestartRoutine()
    {
        // All runners are shut down and awaited before the active scene is reloaded by its build
        // index.
        var asyncTask = BirdseedConnectionService.ShutdownAllRunners();

        while (!asyncTask.IsCompleted)
        {
            yield return null;
        }

        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);

    }
    
}

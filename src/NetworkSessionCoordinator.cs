/*
 * Switches the app between a local single-player Fusion session and shared online rooms that are
 * created or joined through custom matchmaking, and exposes the active runner and session kind to
 * other code. The public start, create, join and leave calls each check and set IsBusy, shut down
 * existing runners, then record the new runner and kind and raise OnSessionStarted, or report
 * failure through OnError. A single session instantiates a runner from a prefab and starts it on
 * the active scene, while a shared session adopts whichever running runner matchmaking left
 * behind. Awake also captures the runner from the first finished scene load.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Fusion;
using Meta.XR.MultiplayerBlocks.Fusion;
using UnityEngine;
using UnityEngine.SceneManagement;
using static Meta.XR.MultiplayerBlocks.Shared.CustomMatchmaking;

public class NetworkSessionCoordinator : MonoBehaviour
{
    public NetworkRunner CurrentRunner;
    public bool IsBusy { get; private set; }
    public SessionKind CurrentKind { get; private set; } = SessionKind.None;
    /// <summary>
    /// False whenever the matchmaking reference is unassigned, so callers need no null check of
    /// their own.
    /// </summary>
    public bool IsOnlineConnected
        => customMatchmaking != null && customMatchmaking.IsConnected;
    public string OnlineRoomToken
        => customMatchmaking != null ? customMatchmaking.ConnectedRoomToken : null;
    /// <summary>
    /// Subscribes early so that the first OnSceneLoadDone event can fill CurrentRunner.
    /// </summary>
    private void Awake()
    {
        if (dontDestroyOnLoad)
        { 
            DontDestroyOnLoad(gameObject);
        }

        FusionBBEvents.OnSceneLoadDone += HandleStartConnection;
    }

    /// <summary>
    /// One-shot handler that unsubscribes itself, so only the first finished scene load sets
    /// CurrentRunner; after that, the start methods set it.
    /// </summary>
    private void HandleStartConnection(NetworkRunner runner)
    {
        FusionBBEvents.OnSceneLoadDone -= HandleStartConnection;
        CurrentRunner = runner;
    }

    [SerializeField] bool dontDestroyOnLoad = true;

    [Header("References")]
    [SerializeField] NetworkRunner singleRunnerPrefab;
    [SerializeField] CustomMatchmakingFusion customMatchmaking;
    [SerializeField] NetworkSceneManagerDefault sceneManagerPrefab;
    [SerializeField] FusionBootstrap startOnlineBuildingBlock;

    [Header("Defaults (Online)")]
    [SerializeField] string defaultLobbyName = "MainLobby";
    [SerializeField] int defaultMaxPlayers = 4;
    [SerializeField] bool defaultPrivateRoom = true;

    [Header("Behavior")]
    [SerializeField] bool autoStartSingleOnStart = false;

    public event Action<SessionKind, NetworkRunner, string> OnSessionStarted;
    public event Action OnSessionStopped;
    public event Action<string> OnError;

    private void Start()
    {
    }

    /// <summary>
    /// Starts a SINGLE (local) session.
    /// Safe to call multiple times. It will shutdown any existing runner first.
    /// </summary>
    public async Task StartSingleAsync()
    {
        Debug.Log($"[{GetType()}] Start Single", this);
        // A call made while another operation is running is dropped rather than queued.
        if (IsBusy)
        {
            return;
        } 

        IsBusy = true;

        try
        {
            // Existing runners, single or shared, are shut down first so the new runner does not
            // run alongside an older one.
            await ShutdownAllRunnersAsync();

            NetworkRunner runner = Instantiate(singleRunnerPrefab);
            runner.name = "Runner-Single";
            
            // For Single, we want local input
            runner.ProvideInput = true;

            // Adds a scene manager when the prefab lacks one, because StartGame below reads the
            // scene manager from the runner.
            EnsureSceneManager(runner);
            
            // The session scene is the build index of the scene that is active at call time.
            StartGameResult result = await runner.StartGame(new StartGameArgs
            {
                GameMode = GameMode.Single,

                Scene = SceneRef.FromIndex(
                    SceneManager.GetActiveScene().buildIndex),

                SceneManager = runner.GetComponent<INetworkSceneManager>()
            });

            // Throwing here sends a failed start into the catch block, which clears CurrentRunner
            // and CurrentKind and raises OnError instead of letting the exception escape.
            if (!result.Ok)
            {
                throw new Exception($"StartSingle failed: {result.ShutdownReason} | {result.ErrorMessage}");
            }

            CurrentRunner = runner;
            CurrentKind = SessionKind.Single;

            // Single sessions pass the fixed label "SINGLE" where online sessions pass their room
            // token.
            OnSessionStarted?.Invoke(CurrentKind, CurrentRunner, "SINGLE");
        }
        catch (Exception ex)
        {
            CurrentRunner = null;
            CurrentKind = SessionKind.None;
            OnError?.Invoke(ex.Message);
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Creates a SHARED (cloud) room using the Custom Matchmaking.
    /// </summary>
    public async Task<RoomOperationResult> CreateOnlineRoomAsync(
        string lobbyName = null,
        int? maxPlayers = null,
        bool? isPrivate = null,
        string roomPassword = null)
    {
        // Returns a result with ErrorMessage "Busy" instead of throwing, so callers detect every
        // failure by checking ErrorMessage.
        if (IsBusy) return new RoomOperationResult { ErrorMessage = "Busy" };
        IsBusy = true;

        try
        {
            await ShutdownAllRunnersAsync();

            // Null or blank lobby names and null counts or flags fall back to the inspector
            // defaults; for example, CreateOnlineRoomAsync(null, 2) with unchanged defaults gives
            // lobby "MainLobby", 2 players and a private room. The password is passed on exactly
            // as given, null included.
            var options = new RoomCreationOptions
            {
                LobbyName = string.IsNullOrWhiteSpace(lobbyName) ? defaultLobbyName : lobbyName,
                MaxPlayersPerRoom = maxPlayers ?? defaultMaxPlayers,
                IsPrivate = isPrivate ?? defaultPrivateRoom,
                RoomPassword = roomPassword
            };

            RoomOperationResult result = await customMatchmaking.CreateRoom(options);

            // A non-empty ErrorMessage marks failure; CurrentRunner and CurrentKind are then left
            // unchanged and no start event fires.
            if (!string.IsNullOrEmpty(result.ErrorMessage))
            {
                OnError?.Invoke(result.ErrorMessage);
                return result;
            }

            // Grab the started runner created by CustomMatchmaking
            CurrentRunner = GetRunningRunner();
            CurrentKind = SessionKind.Shared;

            OnSessionStarted?.Invoke(CurrentKind, CurrentRunner, result.RoomToken);
            return result;
        }
        catch (Exception ex)
        {
            // Exceptions become a result that carries the message, so this method does not throw
            // to its callers.
            OnError?.Invoke(ex.Message);
            return new RoomOperationResult { ErrorMessage = ex.Message };
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Joins a SHARED (cloud) room using the Custom Matchmaking.
    /// </summary>
    public async Task<RoomOperationResult> JoinOnlineRoomAsync(string roomToken, string roomPassword = null)
    {
        if (IsBusy) return new RoomOperationResult { ErrorMessage = "Busy" };
        IsBusy = true;

        try
        {
            await ShutdownAllRunnersAsync();

            // Joining follows the same sequence as creating: shut down, hand off to matchmaking,
            // then adopt the running runner.
            RoomOperationResult result = await customMatchmaking.JoinRoom(roomToken, roomPassword);

            if (!string.IsNullOrEmpty(result.ErrorMessage))
            {
                OnError?.Invoke(result.ErrorMessage);
                return result;
            }

            CurrentRunner = GetRunningRunner();
            CurrentKind = SessionKind.Shared;

            OnSessionStarted?.Invoke(CurrentKind, CurrentRunner, result.RoomToken);
            return result;
        }
        catch (Exception ex)
        {
            OnError?.Invoke(ex.Message);
            return new RoomOperationResult { ErrorMessage = ex.Message };
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Leave online session and return to SINGLE.
    /// </summary>
    public async Task LeaveOnlineAndReturnToSingleAsync()
    {
        if (IsBusy) return;
        IsBusy = true;

        try
        {
            // LeaveRoom is called only when matchmaking reports a connection; the runner shutdown
            // below runs in either case.
            if (IsOnlineConnected)
            {
                customMatchmaking.LeaveRoom();
            }

            await ShutdownAllRunnersAsync();
            CurrentRunner = null;
            CurrentKind = SessionKind.None;
            // Listeners receive the stopped event before the new single session raises its started
            // event.
            OnSessionStopped?.Invoke();

            // Cleared early because StartSingleAsync returns at once while IsBusy is true; without
            // this, the return to single mode would never start.
            IsBusy = false;
            await StartSingleAsync();
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Adds nothing if the runner already has an INetworkSceneManager. Otherwise it instantiates
    /// the configured prefab as a child of the runner, or, when no prefab is assigned, adds
    /// NetworkSceneManagerDefault directly to the runner's GameObject.
    /// </summary>
    private void EnsureSceneManager(NetworkRunner runner)
    {
        // Single/Shared both need scene management if they load scenes.
        // If you already use NetworkSceneManagerDefault on the prefab, this won't duplicate.
        var existing = runner.GetComponent<INetworkSceneManager>();
        if (existing != null) return;

        if (sceneManagerPrefab != null)
        {
            var sm = Instantiate(sceneManagerPrefab, runner.transform);
            sm.name = "NetworkSceneManager";
        }
        else
        {
            runner.gameObject.AddComponent<NetworkSceneManagerDefault>();
        }
    }

    /// <summary>
    /// Returns the first non-null runner whose IsRunning is true, or null when none is running; if
    /// several are running, the order of NetworkRunner.Instances decides.
    /// </summary>
    private static NetworkRunner GetRunningRunner()
    {
        return NetworkRunner.Instances.FirstOrDefault(r => r != null && r.IsRunning);
    }

    /// <summary>
    /// Shuts down running runners one at a time, awaiting each, and destroys the GameObjects of
    /// idle ones. If handling one runner throws, that runner's GameObject is destroyed and the loop
    /// carries on with the rest.
    /// </summary>
    private static async Task ShutdownAllRunnersAsync()
    {
        // Copied to an array so the loop walks a fixed snapshot even if runners leave the instance
        // list while shutting down.
        var runners = NetworkRunner.Instances.ToArray();
        foreach (var r in runners)
        {
            if (r == null) continue;

            try
            {
                if (r.IsRunning)
                {
                    await r.Shutdown();
                }
                else
                {
                    Destroy(r.gameObject);
                }
            }
            catch
            {
                // Unity's overloaded null check skips a runner whose object was already destroyed
                // during the failed shutdown.
                if (r != null)
                {
                    Destroy(r.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// None means no session, Single is a local GameMode.Single runner, and Shared is an online
    /// room from custom matchmaking.
    /// </summary>
    public enum SessionKind
    {
        None,
        Single,
        Shared
    }
}

/*
 * Switches the app between a solo Fusion session and shared online rooms, and tears down any
 * runners already alive before each switch. Each public entry point takes the IsBusy guard and
 * shuts down every existing runner. It then creates a fresh runner from the prefab, starts it on
 * the active scene's build index, and waits for FusionBBEvents.OnSceneLoadDone through a task
 * completion source. Only after that wait does it set CurrentMode and the room code and raise
 * OnSessionReady. Start, timeout and validation failures go to OnError and leave the mode at None.
 * DisconnectToSingle stops the shared session, raises OnSessionStopped and falls back into
 * StartSingle.
 */
#region

using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Fusion;
using Fusion.Sockets;
using Meta.XR.MultiplayerBlocks.Fusion;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

#endregion

public class BirdseedConnectionService : MonoBehaviour
{
    [Serializable]
    public enum Mode { None, Single, Shared }

    [Header("Runner Prefab (must include FusionBBEvents + ObjectProvider + Voice etc.)")]
    [SerializeField] private NetworkRunner runnerPrefab;

    [Header("Defaults")]
    [SerializeField] private string defaultLobbyName = "MainLobby";
    [SerializeField] private int defaultMaxPlayers = 4;
    [SerializeField] private bool defaultPrivateRoom = true;
    /// <summary>
    /// Default for DisableNATPunchthrough when CreateRoom gets no disableNat, so false leaves
    /// punchthrough enabled.
    /// </summary>
    [SerializeField] private bool defaultDisableNatValue = false;

    [Header("Behavior")]
    [SerializeField] private bool autoStartSingle = true;
    /// <summary>
    /// Applies to this service only; each start method marks its own runner as DontDestroyOnLoad
    /// separately.
    /// </summary>
    [SerializeField] private bool dontDestroyOnLoad = true;

    public NetworkRunner Runner { get; private set; }
    /// <summary>
    /// PreviousMode changes only after OnSessionReady has been raised, so handlers receive the mode
    /// being left as the second argument. Failed starts and DisconnectToSingle leave it untouched.
    /// </summary>
    public Mode CurrentMode = Mode.None;
    public Mode PreviousMode = Mode.None;
    
    public string CurrentRoomCode { get; private set; } = "";

    /// <summary>
    /// True for the whole of each public operation. A call that arrives while it is set returns at
    /// once, without queueing or reporting anything.
    /// </summary>
    public bool IsBusy { get; private set; }

    /// <summary>Fired when the runner is ready and FusionBBEvents fired OnSceneLoadDone once.</summary>
    public event Action<Mode, Mode, NetworkRunner, string> OnSessionReady;

    /// <summary>Fired when going back to single mode / stopping a mode.</summary>
    public event Action<Mode> OnSessionStopped;

    public event Action<string> OnError;
    
    /// <summary>
    /// Created anew just before each StartGame, so a scene-load notification raised while StartGame
    /// is still running is not missed. Each start waits on its own instance.
    /// </summary>
    private TaskCompletionSource<NetworkRunner> _sceneLoadDoneTcs;
    #region Lifecycle

    private void Awake()
    {
        if (dontDestroyOnLoad)
            DontDestroyOnLoad(gameObject);

        // The event is static, so the handler is removed again in OnDestroy; otherwise it would
        // keep pointing at a destroyed component.
        FusionBBEvents.OnSceneLoadDone += HandleSceneLoadDone;
    }

    private void Start()
    {
        if (autoStartSingle) StartSingle();
    }

    private void OnDestroy()
    {
        FusionBBEvents.OnSceneLoadDone -= HandleSceneLoadDone;
    }

    private void HandleSceneLoadDone(NetworkRunner runner)
    {
        // Null before the first start. TrySetResult means only the first scene load after each new
        // source completes it, and later ones are ignored. The result is whatever runner raised
        // the event.
        _sceneLoadDoneTcs?.TrySetResult(runner);
    }
    

    #endregion

    #region Public High-Level

    /// <summary>
    /// Start in Single mode: shut down anything running and create a new Runner for solo play.
    /// </summary>
    public async Task StartSingle()
    {
        // Overlapping calls are dropped silently, as described for IsBusy.
        if (IsBusy) return;

        IsBusy = true;
        
        try
        {
            // Every runner in the process is torn down first, including any shared-session runner.
            await ShutdownAllRunners();

            Runner = Instantiate(runnerPrefab);
            Runner.name = "Runner_Single";
            Runner.ProvideInput = true;
            DontDestroyOnLoad(Runner.gameObject);
            
            _sceneLoadDoneTcs = new TaskCompletionSource<NetworkRunner>();

            var sceneActive = SceneManager.GetActiveScene();
            var sceneRef = SceneRef.FromIndex(sceneActive.buildIndex);

            var result = await Runner.StartGame(new StartGameArgs
            {
                GameMode  = GameMode.Single,
                Scene     = sceneRef
            });

            // A failed start throws, so the catch reports ShutdownReason and ErrorMessage through
            // OnError.
            if (!result.Ok)
                throw new Exception($"StartSingle failed: {result.ShutdownReason} | {result.ErrorMessage}");
            
            // Returns the runner passed by OnSceneLoadDone, or throws after 20 seconds or if that
            // runner is not running.
            var runnerReady = await WaitForRunnerReadyOrTimeout("Single");

            // Notification ONLY when runner + scene load are complete.
            CurrentMode = Mode.Single;
            // Solo sessions use the fixed code SINGLE instead of a six digit code.
            CurrentRoomCode = "SINGLE";
            OnSessionReady?.Invoke(CurrentMode, PreviousMode, runnerReady, CurrentRoomCode);
            PreviousMode = CurrentMode;
        }
        catch (Exception e)
        {
            OnError?.Invoke(e.Message);
            CurrentMode = Mode.None;
            // The mode drops to None, while PreviousMode keeps the last successful mode, which the
            // next OnSessionReady reports.
            Runner = null;
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Create/host a Shared room (SessionName + CustomLobbyName controls).
    /// </summary>
    public async Task CreateRoom(
        string roomCode = null,
        string lobbyName = null,
        int? maxPlayers = null,
        bool? isPrivate = null,
        bool? disableNat = null)
    {
        if (IsBusy) return;
        IsBusy = true;

        try
        {
            // Blank input gets a random code. Otherwise non-digits are stripped and the result is
            // capped at six, so "12-34-56" becomes "123456" while "12a3" becomes "123" and fails
            // the check below.
            roomCode = string.IsNullOrWhiteSpace(roomCode) ? Generate6DigitCode() : SanitizeCode(roomCode);
            // Checked before any runner is shut down, so a bad code leaves the current session
            // running.
            if (roomCode.Length != 6)
                throw new Exception("Room code must be 6 digits.");

            await ShutdownAllRunners();

            Runner = Instantiate(runnerPrefab);
            Runner.name = "Runner_SharedHost";
            Runner.ProvideInput = true;
            DontDestroyOnLoad(Runner.gameObject);
            
            _sceneLoadDoneTcs = new TaskCompletionSource<NetworkRunner>();

            // Prefer an explicit Scene to match single-session behavior.
            var sceneActive = SceneManager.GetActiveScene();
            var sceneRef = SceneRef.FromIndex(sceneActive.buildIndex);

            // IsVisible is the inverse of the privacy flag, so the default private room is hidden
            // from lobby listings. The room code becomes the session name that JoinRoom looks for.
            var result = await Runner.StartGame(new StartGameArgs
            {
                GameMode = GameMode.Shared,
                Scene = sceneRef,

                SessionName = roomCode,
                CustomLobbyName = string.IsNullOrWhiteSpace(lobbyName) ? defaultLobbyName : lobbyName,
                PlayerCount = maxPlayers ?? defaultMaxPlayers,
                IsVisible = !(isPrivate ?? defaultPrivateRoom),
                DisableNATPunchthrough = disableNat ?? defaultDisableNatValue
                
                
            });

            if (!result.Ok)
                throw new Exception($"CreateRoom failed: {result.ShutdownReason} | {result.ErrorMessage}");

            var runnerReady = await WaitForRunnerReadyOrTimeout("CreateRoom");
            CurrentMode = Mode.Shared;

            CurrentRoomCode = roomCode;
            OnSessionReady?.Invoke(CurrentMode, PreviousMode, runnerReady, CurrentRoomCode);
            PreviousMode = CurrentMode;
        }
        catch (Exception e)
        {
            OnError?.Invoke(e.Message);
            CurrentMode = Mode.None;
            Runner = null;
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Join an existing Shared room by SessionName.
    /// </summary>
    public async Task JoinRoom(string roomCode, string lobbyName = null, bool natPunchThrough = false)
    {
        if (IsBusy) return;
        IsBusy = true;

        try
        {
            // Only the length is checked, and the code is not sanitized here. A null code throws
            // inside the try and is reported through OnError, before any runner is shut down.
            if (roomCode.Length != 6)
                throw new Exception("Room code must be 6 digits.");

            await ShutdownAllRunners();

            Runner = Instantiate(runnerPrefab);
            Runner.name = "Runner_SharedClient";
            Runner.ProvideInput = true;
            DontDestroyOnLoad(Runner.gameObject);
            
            _sceneLoadDoneTcs = new TaskCompletionSource<NetworkRunner>();

            var sceneActive = SceneManager.GetActiveScene();
            var sceneRef = SceneRef.FromIndex(sceneActive.buildIndex);

            // EnableClientSessionCreation is false, so a code with no matching session fails
            // instead of creating a new room. natPunchThrough goes straight into
            // DisableNATPunchthrough, so true turns punchthrough off.
            var result = await Runner.StartGame(new StartGameArgs
            {
                GameMode = GameMode.Shared,
                Scene = sceneRef,

                SessionName = roomCode,
                CustomLobbyName = string.IsNullOrWhiteSpace(lobbyName) ? defaultLobbyName : lobbyName,
                EnableClientSessionCreation = false,
                DisableNATPunchthrough = natPunchThrough
            });

            if (!result.Ok) {
                // The player sees a four second error notification, and the exception below still
                // reaches OnError like the other failures.
                NotificationSystem.Show(new NotificationData {
                    Message = $"Could not connect to online room {result.ShutdownReason} | {result.ErrorMessage}",
                    Duration = 4f,
                    NotificationType = NotificationType.Error
                });
                
                throw new Exception($"JoinRoom failed: {result.ShutdownReason} | {result.ErrorMessage}");
            }

            var runnerReady = await WaitForRunnerReadyOrTimeout("JoinRoom");
            CurrentMode = Mode.Shared;

            CurrentRoomCode = roomCode;
            OnSessionReady?.Invoke(CurrentMode, PreviousMode, runnerReady, CurrentRoomCode);
            PreviousMode = CurrentMode;
        }
        catch (Exception e)
        {
            OnError?.Invoke(e.Message);
            CurrentMode = Mode.None;
            Runner = null;
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Stop Shared/Host and return to Single mode.
    /// </summary>
    public async Task DisconnectToSingle()
    {
        if (IsBusy) return;
        IsBusy = true;

        try
        {
            await ShutdownAllRunners();

            Runner = null;
            // CurrentMode goes to None before the event while PreviousMode keeps the mode that was
            // running. The OnSessionReady raised later by StartSingle therefore reports that mode
            // as previous.
            CurrentMode = Mode.None;
            CurrentRoomCode = "";
            OnSessionStopped?.Invoke(CurrentMode);
            
            Debug.Log($"[{GetType()}] Disconnecting", this);
            
            // Released early because StartSingle takes the same guard and would otherwise return
            // at once. StartSingle reports its own failures through OnError, and the finally
            // clears the guard again afterwards.
            IsBusy = false;
            await StartSingle();
        }
        finally
        {
            IsBusy = false;
        }
    }

    #endregion

    #region Public Helpers

    /// <summary>
    /// Called when the runner is fully ready (after FusionBBEvents.OnSceneLoadDone) or fails with a timeout.
    /// </summary>
    private async Task<NetworkRunner> WaitForRunnerReadyOrTimeout(
            string context,
            float timeoutSeconds = 20f)
        {
            // Races the current scene-load source against a delay of timeoutSeconds, 20 by
            // default. The delay is not cancelled when the scene load wins.
            var timeoutTask = Task.Delay(TimeSpan.FromSeconds(timeoutSeconds));
            var completed = await Task.WhenAny(_sceneLoadDoneTcs.Task, timeoutTask);

            if (completed != _sceneLoadDoneTcs.Task)
                throw new Exception($"{context}: timed out waiting for FusionBBEvents.OnSceneLoadDone");

            // Reading Result cannot block here, because WhenAny returned this task as completed.
            var runner = _sceneLoadDoneTcs.Task.Result;

            // Unity's overloaded null check applies, so a runner destroyed since the event counts
            // as null.
            if (runner == null || !runner.IsRunning)
                throw new Exception($"{context}: runner not running after scene load done");

            return runner;
        }

    /// <summary>
    /// Shuts down any existing runners to avoid multiple runners running simultaneously.
    /// </summary>
    public static async Task ShutdownAllRunners()
    {
        // Copied to an array first, so destroying runners inside the loop does not alter the
        // sequence being walked. The method is static and stops runners this service did not
        // create as well.
        var all = NetworkRunner.Instances.ToArray();
        foreach (var r in all)
        {
            if (r == null) continue;
            // Shutdown failures are swallowed, so one runner cannot keep the rest from being
            // destroyed.
            try
            {
                if (r.IsRunning)
                    await r.Shutdown();
            }
            catch { /* ignore */ }

            // Checked again because the runner may have been destroyed while its shutdown was
            // awaited.
            if (r != null) Destroy(r.gameObject);
        }
    }

    #endregion

    #region Utility

    private static string SanitizeCode(string input)
    {
        if (string.IsNullOrEmpty(input)) return string.Empty;
        // \D matches any non-digit, and only the first six digits are kept, so "9876543" becomes
        // "987654".
        var digits = Regex.Replace(input, @"\D", "");
        if (digits.Length <= 6) return digits;
        return digits.Substring(0, 6);
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so values run from 0 to 999999. D6 pads
    /// with leading zeros, so 42 becomes "000042".
    /// </summary>
    private static string Generate6DigitCode()
    {
        // 000000 - 999999
        return Random.Range(0, 1_000_000).ToString("D6");
    }

    #endregion
}

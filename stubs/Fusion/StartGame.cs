// Stand-in for Photon Fusion's start-up types: StartGameArgs, StartGameResult, GameMode, ShutdownReason, NetworkSpawnOp, NetworkProjectConfig.
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Fusion
{
    public enum GameMode { Single, Shared }

    public enum ShutdownReason { Ok, AlreadyRunning, GameNotFound, GameIsFull }

    /// <summary>
    /// StartGame reads only GameMode, Scene, SessionName, PlayerCount and
    /// EnableClientSessionCreation; the other fields are kept but have no effect here.
    /// </summary>
    public class StartGameArgs
    {
        public GameMode GameMode;
        public SceneRef? Scene;
        public INetworkSceneManager SceneManager;
        public string SessionName;
        public string CustomLobbyName;
        public int? PlayerCount;
        public bool IsVisible = true;
        public bool DisableNATPunchthrough;
        public bool EnableClientSessionCreation = true;
    }

    public class StartGameResult
    {
        internal StartGameResult(ShutdownReason reason, string errorMessage)
        {
            ShutdownReason = reason;
            ErrorMessage = errorMessage;
        }

        public bool Ok => ShutdownReason == ShutdownReason.Ok;
        public ShutdownReason ShutdownReason { get; }
        public string ErrorMessage { get; }
    }

    // A spawn in this process completes at once, so the operation is never queued.
    public readonly struct NetworkSpawnOp
    {
        internal NetworkSpawnOp(NetworkObject spawned)
        {
            Object = spawned;
        }

        public NetworkObject Object { get; }
        public bool IsQueued => false;
        public TaskAwaiter<NetworkObject> GetAwaiter() => Task.FromResult(Object).GetAwaiter();
    }

    public enum PeerModes { Single }

    public class NetworkProjectConfig
    {
        public PeerModes PeerMode => PeerModes.Single;
    }
}

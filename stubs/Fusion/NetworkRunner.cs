// Stand-in for Photon Fusion's NetworkRunner: every session runs in this process; Shared sessions live in a static registry by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Fusion
{
    public class NetworkRunner : MonoBehaviour
    {
        private class Session
        {
            public readonly string Name;
            public readonly int MaxPlayers;
            public readonly List<PlayerRef> Players = new List<PlayerRef>();
            public readonly List<NetworkRunner> Runners = new List<NetworkRunner>();
            private int lastPlayerId;

            public Session(string name, int maxPlayers)
            {
                Name = name;
                MaxPlayers = maxPlayers;
            }

            public PlayerRef AddPlayer()
            {
                var player = new PlayerRef(++lastPlayerId);
                Players.Add(player);
                return player;
            }
        }

        private static readonly List<NetworkRunner> instances = new List<NetworkRunner>();
        private static readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        private static readonly NetworkProjectConfig config = new NetworkProjectConfig();
        private static uint lastObjectId;
        internal static event Action<NetworkRunner> SceneLoadDone;

        private readonly Dictionary<NetworkId, NetworkObject> objects = new Dictionary<NetworkId, NetworkObject>();
        private Session session;
        private GameMode mode;
        private SceneRef? pendingScene;

        public static IReadOnlyList<NetworkRunner> Instances => instances;
        public bool ProvideInput { get; set; }
        public bool IsRunning { get; private set; }
        public PlayerRef LocalPlayer { get; private set; }
        public IEnumerable<PlayerRef> ActivePlayers => IsRunning ? session.Players.ToArray() : Array.Empty<PlayerRef>();
        public bool IsClient => IsRunning && mode == GameMode.Shared;
        public bool IsSharedModeMasterClient => IsClient && session.Players[0] == LocalPlayer;
        public NetworkProjectConfig Config => config;
        /// <summary>
        /// DeltaTime is Unity's fixed step here, while Fusion's Runner.DeltaTime is the tick
        /// interval set by the simulation's tick rate.
        /// </summary>
        public float DeltaTime => Time.fixedDeltaTime;
        internal bool HasSceneAuthority => IsRunning && (mode == GameMode.Single || IsSharedModeMasterClient);

        // A Shared start joins the session of that name, or opens it unless EnableClientSessionCreation is false.
        public Task<StartGameResult> StartGame(StartGameArgs args)
        {
            if (!instances.Contains(this)) instances.Add(this);
            if (IsRunning) return Task.FromResult(new StartGameResult(ShutdownReason.AlreadyRunning, "The runner is already running."));
            Session joined;
            if (args.GameMode == GameMode.Shared)
            {
                string name = args.SessionName ?? Guid.NewGuid().ToString("N");
                if (!sessions.TryGetValue(name, out joined))
                {
                    if (!args.EnableClientSessionCreation)
                        return Task.FromResult(new StartGameResult(ShutdownReason.GameNotFound, $"No session named '{name}' exists."));
                    joined = new Session(name, args.PlayerCount ?? int.MaxValue);
                    sessions.Add(name, joined);
                }
                else if (joined.Players.Count >= joined.MaxPlayers)
                {
                    return Task.FromResult(new StartGameResult(ShutdownReason.GameIsFull, $"Session '{name}' is full."));
                }
            }
            else
            {
                joined = new Session(null, 1);
            }
            session = joined;
            mode = args.GameMode;
            LocalPlayer = session.AddPlayer();
            session.Runners.Add(this);
            IsRunning = true;
            pendingScene = args.Scene;
            foreach (var other in session.Runners.ToArray()) if (other != this) other.RaisePlayerJoined(LocalPlayer);
            var events = GetComponent<NetworkEvents>();
            if (events != null) events.OnConnectedToServer.Invoke(this);
            // The task is already complete on return, and OnConnectedToServer has already fired,
            // while Fusion's StartGame finishes only after it has connected to the session.
            return Task.FromResult(new StartGameResult(ShutdownReason.Ok, null));
        }

        // The requested scene is the active one in every caller, so loading it means taking over its network objects.
        private void Update()
        {
            if (!IsRunning || pendingScene == null) return;
            pendingScene = null;
            foreach (var behaviour in FindObjectsByType<NetworkBehaviour>(FindObjectsSortMode.None))
                if (OwnerOf(behaviour) == null) behaviour.gameObject.AddComponent<NetworkObject>();
            Attach(FindObjectsByType<NetworkObject>(FindObjectsSortMode.None).Where(o => o.Runner == null).ToArray(), default, true);
            foreach (var player in session.Players.ToArray()) RaisePlayerJoined(player);
            SceneLoadDone?.Invoke(this);
        }

        /// <summary>
        /// FixedUpdateNetwork runs once per Unity fixed step, with no tick rate, catch-up ticks or
        /// resimulation as Fusion has.
        /// </summary>
        private void FixedUpdate()
        {
            foreach (var networkObject in objects.Values.ToArray())
            {
                if (!IsRunning || networkObject == null || networkObject.Runner != this || !networkObject.gameObject.activeInHierarchy) continue;
                foreach (var behaviour in networkObject.Behaviours)
                    if (behaviour != null && behaviour.enabled) Run(behaviour.FixedUpdateNetwork);
            }
        }

        public NetworkSpawnOp SpawnAsync(NetworkObject prefab) => SpawnAsync(prefab.gameObject);

        /// <summary>
        /// A prefab that has no NetworkObject gets one here, while Fusion spawns only prefabs that
        /// already carry a NetworkObject.
        /// </summary>
        public NetworkSpawnOp SpawnAsync(GameObject prefab, Vector3? position = null, Quaternion? rotation = null, PlayerRef? inputAuthority = null)
        {
            var instance = position.HasValue ? Instantiate(prefab, position.Value, rotation ?? Quaternion.identity) : Instantiate(prefab);
            var root = instance.GetComponent<NetworkObject>() ?? instance.AddComponent<NetworkObject>();
            Attach(instance.GetComponentsInChildren<NetworkObject>(true), inputAuthority ?? default, false);
            return new NetworkSpawnOp(root);
        }

        /// <summary>
        /// This stub does not check state authority, so any runner may despawn any object, while
        /// Fusion allows a despawn only from the object's state authority.
        /// </summary>
        public void Despawn(NetworkObject networkObject)
        {
            if (networkObject == null) return;
            foreach (var child in networkObject.GetComponentsInChildren<NetworkObject>(true))
            {
                objects.Remove(child.Id);
                child.Runner = null;
            }
            Destroy(networkObject.gameObject);
        }

        public NetworkObject FindObject(NetworkId id) => objects.TryGetValue(id, out var found) ? found : null;

        public Task Shutdown()
        {
            if (IsRunning) Stop(ShutdownReason.Ok);
            instances.Remove(this);
            Destroy(gameObject);
            return Task.CompletedTask;
        }

        private void OnDestroy()
        {
            if (IsRunning) Stop(ShutdownReason.Ok);
            instances.Remove(this);
        }

        // Host-facing: stands in for a player on another device creating or joining the Shared session of this name.
        public static PlayerRef AddRemotePlayer(string sessionName)
        {
            if (!sessions.TryGetValue(sessionName, out var remote)) sessions.Add(sessionName, remote = new Session(sessionName, int.MaxValue));
            var player = remote.AddPlayer();
            foreach (var runner in remote.Runners.ToArray()) runner.RaisePlayerJoined(player);
            return player;
        }

        // Host-facing: stands in for that remote player leaving; a session left empty closes.
        public static void RemoveRemotePlayer(string sessionName, PlayerRef player)
        {
            // No PlayerLeft callback reaches the runners still in the session, either here or in
            // Stop, unlike Fusion, which raises IPlayerLeft on the remaining peers.
            if (!sessions.TryGetValue(sessionName, out var remote)) return;
            remote.Players.Remove(player);
            if (remote.Players.Count == 0) sessions.Remove(sessionName);
        }

        // Spawned objects are gone once the shutdown is done; scene objects are let go, to be taken over by the next runner that loads the scene.
        private void Stop(ShutdownReason reason)
        {
            IsRunning = false;
            pendingScene = null;
            foreach (var networkObject in objects.Values.ToArray())
            {
                if (networkObject == null) continue;
                networkObject.Runner = null;
                if (!networkObject.IsSceneObject) DestroyImmediate(networkObject.gameObject);
            }
            objects.Clear();
            session.Players.Remove(LocalPlayer);
            session.Runners.Remove(this);
            if (session.Name != null && session.Players.Count == 0) sessions.Remove(session.Name);
            var events = GetComponent<NetworkEvents>();
            if (events != null) events.OnShutdown.Invoke(this, reason);
        }

        // Gives each object an id and this runner, then calls Spawned on all their behaviours, then AfterSpawned.
        internal void Attach(IList<NetworkObject> attached, PlayerRef inputAuthority, bool sceneObjects)
        {
            foreach (var networkObject in attached)
            {
                networkObject.Id = new NetworkId(++lastObjectId);
                networkObject.Runner = this;
                // Every object's state authority is the local player of the runner that attached
                // it, while in Fusion's Shared mode each object's state authority can be a
                // different player.
                networkObject.StateAuthority = LocalPlayer;
                networkObject.InputAuthority = inputAuthority;
                networkObject.IsSceneObject = sceneObjects;
                networkObject.Behaviours = networkObject.GetComponentsInChildren<NetworkBehaviour>(true).Where(b => OwnerOf(b) == networkObject).ToArray();
                foreach (var behaviour in networkObject.Behaviours) behaviour.Object = networkObject;
                objects[networkObject.Id] = networkObject;
            }
            var behaviours = attached.SelectMany(o => o.Behaviours).ToArray();
            foreach (var behaviour in behaviours) Run(behaviour.Spawned);
            foreach (var behaviour in behaviours) if (behaviour is IAfterSpawned after) Run(after.AfterSpawned);
        }

        private void RaisePlayerJoined(PlayerRef player)
        {
            foreach (var networkObject in objects.Values.ToArray())
            {
                if (networkObject == null) continue;
                foreach (var behaviour in networkObject.Behaviours) if (behaviour is IPlayerJoined joined) Run(() => joined.PlayerJoined(player));
            }
        }

        // A failing callback is logged and does not stop the others, as the engine does for its messages.
        private static void Run(Action callback)
        {
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static NetworkObject OwnerOf(Component component)
        {
            for (var t = component.transform; t != null; t = t.parent)
            {
                var owner = t.GetComponent<NetworkObject>();
                if (owner != null) return owner;
            }
            return null;
        }
    }
}

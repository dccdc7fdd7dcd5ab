// Stand-in for Meta's Multiplayer Building Blocks for Fusion: FusionBBEvents, AvatarSpawnerFusion, CustomMatchmakingFusion.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fusion;
using Meta.XR.MultiplayerBlocks.Shared;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Meta.XR.MultiplayerBlocks.Fusion
{
    public static class FusionBBEvents
    {
        // Raised each time a runner has loaded its scene after StartGame.
        public static event Action<NetworkRunner> OnSceneLoadDone
        {
            add => NetworkRunner.SceneLoadDone += value;
            remove => NetworkRunner.SceneLoadDone -= value;
        }
    }

    public class AvatarSpawnerFusion : MonoBehaviour
    {
        // Spawns an avatar for the local player of the first running runner; nothing happens without one.
        public void SpawnAvatar()
        {
            var runner = NetworkRunner.Instances.FirstOrDefault(r => r != null && r.IsRunning);
            if (runner == null) return;
            var avatar = new GameObject("AvatarEntity", typeof(NetworkObject), typeof(AvatarEntity));
            runner.Attach(new[] { avatar.GetComponent<NetworkObject>() }, runner.LocalPlayer, false);
        }
    }

    // Rooms are Shared Fusion sessions named by their token; each call starts a runner of its own.
    public class CustomMatchmakingFusion : MonoBehaviour
    {
        /// <summary>
        /// Passwords are held in a static table in this process, keyed by room token, so a token
        /// with no entry here skips the password check in JoinRoom.
        /// </summary>
        private static readonly Dictionary<string, string> passwords = new Dictionary<string, string>();
        private NetworkRunner runner;
        private string roomToken;

        public bool IsConnected => runner != null && runner.IsRunning;
        public string ConnectedRoomToken => IsConnected ? roomToken : null;

        public async Task<CustomMatchmaking.RoomOperationResult> CreateRoom(CustomMatchmaking.RoomCreationOptions options)
        {
            // The token is the first 8 hex digits of a new GUID in upper case, and it doubles as
            // the Fusion session name.
            string token = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            var result = await StartRunner(new StartGameArgs
            {
                GameMode = GameMode.Shared,
                SessionName = token,
                CustomLobbyName = options.LobbyName,
                PlayerCount = options.MaxPlayersPerRoom,
                IsVisible = !options.IsPrivate
            });
            if (string.IsNullOrEmpty(result.ErrorMessage)) passwords[token] = options.RoomPassword ?? "";
            return result;
        }

        public async Task<CustomMatchmaking.RoomOperationResult> JoinRoom(string roomToken, string roomPassword)
        {
            if (passwords.TryGetValue(roomToken, out var password) && password != (roomPassword ?? ""))
                return new CustomMatchmaking.RoomOperationResult { ErrorMessage = "Wrong room password." };
            return await StartRunner(new StartGameArgs
            {
                GameMode = GameMode.Shared,
                SessionName = roomToken,
                EnableClientSessionCreation = false
            });
        }

        public void LeaveRoom()
        {
            if (runner != null) runner.Shutdown();
            runner = null;
            roomToken = null;
        }

        private async Task<CustomMatchmaking.RoomOperationResult> StartRunner(StartGameArgs args)
        {
            // The current room is left before the new runner starts, so a create or join that
            // fails also leaves the previous room.
            LeaveRoom();
            var started = new GameObject("Runner_Matchmaking").AddComponent<NetworkRunner>();
            args.Scene = SceneRef.FromIndex(SceneManager.GetActiveScene().buildIndex);
            var result = await started.StartGame(args);
            if (!result.Ok)
            {
                Destroy(started.gameObject);
                return new CustomMatchmaking.RoomOperationResult { ErrorMessage = $"{result.ShutdownReason} | {result.ErrorMessage}" };
            }
            runner = started;
            roomToken = args.SessionName;
            return new CustomMatchmaking.RoomOperationResult { RoomToken = roomToken };
        }
    }
}

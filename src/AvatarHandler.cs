/*
 * Responds to a room join by telling the inspector-assigned AvatarSpawnerFusion to spawn the
 * avatar, ignoring the modes, runner and room code it receives.
 */
using Fusion.Sockets;
using Meta.XR.MultiplayerBlocks.Fusion;
using Meta.XR.MultiplayerBlocks.Shared;
using UnityEngine;

public class AvatarHandler : JoinRoomHandler
{
    private AvatarEntity avatar;
    [SerializeField] private AvatarSpawnerFusion avatarSpawner;

    public override void HandleRoomJoined(BirdseedConnectionService.Mode current, BirdseedConnectionService.Mode previous, Fusion.NetworkRunner runner, string roomCode)
    {
        avatarSpawner.SpawnAvatar();
    }
}

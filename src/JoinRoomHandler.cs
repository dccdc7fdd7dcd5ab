/*
 * A base for components that react when the connection service reports a session ready: Awake
 * finds the service and subscribes HandleRoomJoined, and OnDestroy unsubscribes it.
 */
using Fusion;
using UnityEngine;

public class JoinRoomHandler : MonoBehaviour
{
    private BirdseedConnectionService connectionService;

    private void Awake()
    {
        // A BirdseedConnectionService must be in a loaded scene, or the subscription below gets a
        // null service and throws.
        connectionService = FindFirstObjectByType<BirdseedConnectionService>();
        connectionService.OnSessionReady += HandleRoomJoined;
    }

    private void OnDestroy()
    {
        connectionService.OnSessionReady -= HandleRoomJoined;
    }

    public virtual void HandleRoomJoined(BirdseedConnectionService.Mode current, BirdseedConnectionService.Mode previous, NetworkRunner runner, string roomCode)
    {
    }
}

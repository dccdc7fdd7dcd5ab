/*
 * Moves the local player rig and its UI onto spawn points taken from this object's children when
 * the connection service reports a ready session. Spawn points are gathered once in Awake, in
 * child order, and the session mode and player count pick which point to use.
 */
using Fusion;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerSpawner : MonoBehaviour
{
    private BirdseedConnectionService connection;

    [SerializeField] private GameObject localPlayerRig; 
    [SerializeField] private GameObject localPlayerUI;

    private List<PlayerSpawnerTarget> mPlayerSpawnPoints = new List<PlayerSpawnerTarget>();

    private void Awake()
    {
        // Needs a BirdseedConnectionService in the scene at Awake, because the ready handler is
        // registered on it right away.
        connection = FindFirstObjectByType<BirdseedConnectionService>();

        connection.OnSessionReady += HandleSessionReady;

        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).TryGetComponent(out PlayerSpawnerTarget target))
            {
                mPlayerSpawnPoints.Add(target);
            }
        }
    }

    private void HandleSessionReady(BirdseedConnectionService.Mode current, BirdseedConnectionService.Mode previous, Fusion.NetworkRunner runner, string roomName)
    {
        // Nothing moves when the previous mode is None.
        if (previous == BirdseedConnectionService.Mode.None) return;
        int playerIndex = 0;
        if (current == BirdseedConnectionService.Mode.Shared)
        {
            // The local player takes the last slot, so with 3 active players the index is 2; any
            // mode other than Shared uses index 0.
            playerIndex = runner.ActivePlayers.Count() - 1;
            Debug.Log($"[{GetType()}] I AM PLAYER {playerIndex}", this);
        }
        TargetedMove(localPlayerRig.transform, playerIndex);
        TargetedMove(localPlayerUI.transform, playerIndex);
    }

    /// <summary>
    /// Needs at least spawnPointIndex + 1 spawn points. Copies the point's position and turns the
    /// target to face along the point's forward direction.
    /// </summary>
    public void TargetedMove(Transform target, int spawnPointIndex)
    {
        target.position = mPlayerSpawnPoints[spawnPointIndex].Position;
        target.forward = mPlayerSpawnPoints[spawnPointIndex].Rotation;
    }
}

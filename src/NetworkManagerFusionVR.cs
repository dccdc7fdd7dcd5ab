/*
 * Starts a shared Fusion session once the device has connectivity, naming the room either from a
 * preset RoomName or from the signed-in Oculus user's ID. StartOnlineProcess picks the name
 * source. The Oculus path is asynchronous and continues in OnOculusUserFetched. Both paths end in
 * StartFusionRunner, which drives a runner found in the scene and reports progress through
 * OnStatusChanged and success through OnRoomReady.
 */
using System;
using Fusion;
using Oculus.Platform;
using Oculus.Platform.Models;
using UnityEngine;
using UnityEngine.Events;

public class NetworkManagerFusionVR : MonoBehaviour
{
    [Serializable]
    public class RoomReadyEvent : UnityEvent<string> { }
    
    public RoomReadyEvent OnRoomReady;
    public UnityEvent<string> OnStatusChanged; 
    
    [SerializeField] private NetworkRunner networkRunnerPrefab;
    private NetworkRunner _runnerInstance;
    [SerializeField] private bool joinSpecifiedRoom;
    [SerializeField] private bool _connectByDefault;
    public string RoomName;

    public bool ConnectByDefault => _connectByDefault;
    
    private void Start()
    {
        if (_connectByDefault == true)
        {
            StartOnlineProcess();
        }
    }
    
    public async void StartOnlineProcess()
    {
        // With no network the process stops after a status message, and no runner is started.
        if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
        {
            OnStatusChanged?.Invoke("Started in Offline mode");
            return;
        }

        if (joinSpecifiedRoom == true)
        {
            // An empty preset name is logged, and the Oculus user path is used instead.
            if (String.IsNullOrEmpty(RoomName))
            {
                Debug.Log("Invalid room name " + RoomName, this);
            }
            else
            {
                StartFusionRunner(RoomName);
                return;
            }
        }
        
        OnStatusChanged?.Invoke("Initializing Oculus...");
        Core.Initialize();
        Users.GetLoggedInUser().OnComplete(OnOculusUserFetched);
    }

    private void OnOculusUserFetched(Message<User> message)
    {
        if (message.IsError)
        {
            OnStatusChanged?.Invoke("Failed to fetch Oculus ID");
            return;
        }

        // Each signed-in user maps to their own session; for example, user ID 123 gives ROOM_123.
        RoomName = $"ROOM_{message.Data.ID}";
        
        OnStatusChanged?.Invoke("Connecting to room: " + RoomName);
        StartFusionRunner(RoomName);
    }

    private async void StartFusionRunner(string roomId)
    {
        // Uses the first runner already present in the scene instead of creating one.
        _runnerInstance = FindFirstObjectByType<NetworkRunner>();
        _runnerInstance.ProvideInput = true;
        
        var result = await _runnerInstance.StartGame(new StartGameArgs
        {
            GameMode = GameMode.Shared, 
            SessionName = roomId,       
            SceneManager = _runnerInstance.GetComponent<NetworkSceneManagerDefault>()
        });

        // OnRoomReady fires only on a successful start; a failure reports just the shutdown reason
        // as status.
        if (result.Ok)
        {
            OnStatusChanged?.Invoke("Online");
            OnRoomReady?.Invoke(roomId); 
        }
        else
        {
            OnStatusChanged?.Invoke($"Failed to join room: {result.ShutdownReason}");
        }
    }

    public void SetTestRoomValue(bool joinTestRoom)
    {
        // Passing false only clears the flag, and RoomName keeps whatever it held.
        if (joinTestRoom) RoomName = "Testing Room";
        joinSpecifiedRoom = joinTestRoom;
    }
    
    public void SetRoomName(string newName)
    {
        RoomName = newName;
    }
    
    public string GetRoomName()
    {
        return RoomName;
    }
}

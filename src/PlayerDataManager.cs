/*
 * Tracks which PlayerInventory is the local player's and which NetworkRunner is active, and
 * exposes itself through the static Instance. Awake runs the inventory lookup and subscribes to
 * the connection service's session-ready event. When a session is ready, the runner is stored, and
 * in Single mode the lookup runs again. GetLocalPlayer repeats the lookup whenever no inventory is
 * held, and SetLocalPlayer replaces the inventory and raises onLocalPlayerLoaded.
 */
using System;
using Fusion;
using UnityEngine;
using UnityEngine.Events;


public class PlayerDataManager : NetworkBehaviour,IPlayerJoined
{
    public PlayerInventory m_Inventory;

    /// <summary>
    /// Assigned only by the first manager whose FindPlayer runs; a later manager leaves it pointing
    /// at the first.
    /// </summary>
    public static PlayerDataManager Instance;
    
    [SerializeField] SerializableDictionary<PlayerRef, PlayerInventory> pairs = new SerializableDictionary<PlayerRef, PlayerInventory>();

    /// <summary>
    /// Static, and set true after any FindPlayer, even when no PlayerInventory was found.
    /// </summary>
    public static bool initialized = false;

    public UnityEvent onLocalPlayerLoaded;

    [SerializeField] NetworkRunner runnerRef;
    
    private BirdseedConnectionService connectionService;
    
    void Awake()
    {
        FindPlayer();
        connectionService = FindFirstObjectByType<BirdseedConnectionService>();
        // Awake needs a BirdseedConnectionService in the scene, because the subscription
        // dereferences the lookup result directly.
        connectionService.OnSessionReady += HandleSessionReady;
    }

    private void HandleSessionReady(BirdseedConnectionService.Mode current, BirdseedConnectionService.Mode previous, NetworkRunner runner, string roomCode)
    {
        runnerRef = runner;
        if (current == BirdseedConnectionService.Mode.Single)
        {
            FindPlayer();
        }
    }

    void Start()
    {
        
    }

    void FindPlayer()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        if (m_Inventory == null)
        {
            // Takes the first PlayerInventory Unity finds in the scene; SetLocalPlayer can later
            // replace it with a specific one.
            m_Inventory = FindFirstObjectByType<PlayerInventory>();
        }

        initialized = true;
    }

    public PlayerInventory GetLocalPlayer()
    {
        if (m_Inventory == null)
        {
            FindPlayer();
        }
        return  m_Inventory;
    }

    public bool IsLocalPlayer()
    {
        return true;
    }
    public PlayerRef GetLocalPlayerRef()
    {
        // runnerRef comes from the serialized field or from HandleSessionReady, so this needs one
        // of them set first.
        return runnerRef.LocalPlayer;
    }

    public void SetLocalPlayer(PlayerInventory playerInventory)
    {
        m_Inventory = playerInventory;
       onLocalPlayerLoaded.Invoke();
    }
    
    public void PlayerJoined(PlayerRef player)
    {
        
    }
    

}

using Fusion;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Base menu component that sets itself up once the player data is loaded
/// </summary>
public class BirdseedMenu : MonoBehaviour
{
    [SerializeField]
    protected bool initialized = false;
    [SerializeField]
    public MenuKey menuKey;

    MenuBase menuBase;

    [SerializeField]
    float _startDelay = 0.01f;

    /// <summary>
    /// Constructor time equivilant so we can get a reference quickly
    /// </summary>
    protected virtual void Awake()
    {
        // menuBase is null when no MenuBase sits on the same GameObject.
        menuBase = GetComponent<MenuBase>();
    }

    /// <summary>
    /// Initizaliation should not be run until all other conditions are met
    /// </summary>
    void Start()
    {
        // Setup runs each time OnPlayerDataLoaded fires, even after this object deactivates itself
        // below, because the listener is held by the callback manager.
        PlayerDataManager.Instance.GetLocalPlayer().GetComponent<PlayerInventory>().GetCallbackManager().OnPlayerDataLoaded.AddListener(() =>
        {
            Setup();
        });

        //compromise to get assets loaded allowing us to use DontDestroyOnLoad on them
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Cleanup - clears any and all events that can fire off
    /// </summary>
    protected virtual void OnDisable()
    {
        if (initialized)
        {
        }
    }

    /// <summary>
    /// Method to assemble the menu from the ground up, sets up and register all elements
    /// </summary>
    public virtual void Setup()
    {
        // Overrides should call base.Setup so initialized is set; OnDisable checks it.
        initialized = true;
    }
}

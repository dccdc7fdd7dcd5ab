using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Base class for small UI components that belong to a MenuBase menu.
/// Handles caching the parent menu, subscribing to menu events, and providing lifecycle hooks.
/// </summary>
public abstract class UIComponent : MonoBehaviour
{
    [SerializeField]
    private MenuBase explicitMenu;

    [SerializeField]
    private bool gateUpdateByMenuVisibility = true;

    /// <summary>
    /// Parent menu associated with this component (if any).
    /// </summary>
    protected MenuBase Menu { get; private set; }

    /// <summary>
    /// True when the parent menu is present and currently visible.
    /// </summary>
    protected bool MenuIsVisible => Menu != null && Menu.IsVisible;

    protected virtual void Awake()
    {
        // An explicitly assigned menu wins; otherwise the nearest MenuBase parent is used,
        // including inactive ones.
        Menu = explicitMenu != null
            ? explicitMenu
            : GetComponentInParent<MenuBase>(true);

        if (Menu == null)
        {
            Debug.LogWarning($"[{GetType().Name}] No MenuBase found in parents.", this);
        }
    }

    /// <summary>
    /// Subscribes on every enable and immediately replays the current visibility, so a component
    /// enabled mid-session gets OnMenuShown or OnMenuHidden without waiting for a transition.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (Menu != null)
        {
            Menu.onShown.AddListener(HandleMenuShown);
            Menu.onHidden.AddListener(HandleMenuHidden);

            if (Menu.IsVisible)
            {
                HandleMenuShown();
            }
            else
            {
                HandleMenuHidden();
            }
        }
    }

    /// <summary>
    /// Unsubscribing here pairs with OnEnable so repeated enable cycles never stack duplicate
    /// listeners.
    /// </summary>
    protected virtual void OnDisable()
    {
        if (Menu != null)
        {
            Menu.onShown.RemoveListener(HandleMenuShown);
            Menu.onHidden.RemoveListener(HandleMenuHidden);
        }
    }

    /// <summary>
    /// With gating on and no menu found, UpdateWhileVisible never runs.
    /// </summary>
    private void Update()
    {
        if (!gateUpdateByMenuVisibility || MenuIsVisible)
        {
            UpdateWhileVisible();
        }
    }

    /// <summary>
    /// Called once per frame when either gating is disabled or the menu is visible.
    /// </summary>
    protected virtual void UpdateWhileVisible() { }

    /// <summary>
    /// Called when the parent menu transitions to visible.
    /// </summary>
    protected virtual void OnMenuShown() { }

    /// <summary>
    /// Called when the parent menu transitions to hidden.
    /// </summary>
    protected virtual void OnMenuHidden() { }

    private void HandleMenuShown() => OnMenuShown();
    private void HandleMenuHidden() => OnMenuHidden();
}

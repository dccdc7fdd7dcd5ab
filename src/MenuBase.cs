/*
 * A base for menus that Show and Hide by switching their GameObject on and off and raising onShown
 * or onHidden; IsVisible also needs a Show since the last Hide.
 */
using UnityEngine;
using UnityEngine.Events;

public class MenuBase : MonoBehaviour
{
    public UnityEvent onShown;
    public UnityEvent onHidden;

    private bool shown;

    /// <summary>
    /// A menu that was shown but sits under an inactive parent counts as not visible.
    /// </summary>
    public bool IsVisible => shown && gameObject.activeInHierarchy;

    protected virtual void Awake()
    {
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }

    public void Show()
    {
        gameObject.SetActive(true);
        shown = true;
        onShown.Invoke();
    }

    public void Hide()
    {
        shown = false;
        // onHidden runs while the object is still active, before it is switched off.
        onHidden.Invoke();
        gameObject.SetActive(false);
    }

    public void UpdateViews()
    {
        foreach (UI_View view in GetComponentsInChildren<UI_View>(false))
        {
            view.UpdateVisuals();
        }
    }
}

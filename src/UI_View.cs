/// <summary>
/// Base component for views that redraw themselves without being given data.
/// </summary>
public abstract class UI_View : UnityEngine.MonoBehaviour, IView
{
    public abstract void UpdateVisuals();
}

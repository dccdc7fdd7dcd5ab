/// <summary>
/// Base for zoom mods: attaching registers the mod as the camera's zoom handler and stores the
/// reference, while detaching clears both, finding the camera through the cached interactable's
/// root rather than the argument.
/// </summary>
public abstract class CameraZoomBehaviour : CameraBehaviourMod
{
    public abstract void HandleZoom(float zoomValue, LensModifierData modifierData);
    public override void OnAttach(HandheldCamera cameraRef)
    {
        cameraRef.ApplyZoomInterface(this);
        SetReference(cameraRef);
    }
    public override void OnDetach(HandheldCamera cameraRef)
    {
        if (cachedInteractable && cachedInteractable.transform.root.TryGetComponent<HandheldCamera>(out var cameraDetached))
        {
            cameraDetached.ApplyZoomInterface(null);
            SetReference(null);
        }
    }
}

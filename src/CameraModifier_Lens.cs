/*
 * A lens part that hands its lens settings to the snapped camera on attach. It clears them by
 * passing null on detach, or when destroyed while still attached.
 */
using Fusion;
using UnityEngine;

public class CameraModifier_Lens : CameraMod
{
    public LensModifierDataObject lensUpgrade;

    private HandheldCamera cameraCachedRef;

    private void OnDestroy()
    {
        if (cachedInteractable)
        {
            OnDetach(null);
        }
    }

    public override void OnAttach(HandheldCamera cameraRef)
    {
        cameraCachedRef = cameraRef;

        cameraRef.ApplyLensUpgrade(lensUpgrade.cameraModifierData);
    }

    /// <summary>
    /// The argument is ignored. The camera comes from the cache set at attach time or, failing
    /// that, from the root of the snapped interactable.
    /// </summary>
    public override void OnDetach(HandheldCamera cameraRef)
    {
        if (cachedInteractable)
        {
            if(cameraCachedRef == null)
            {
                cameraCachedRef = cachedInteractable.transform.root.GetComponent<HandheldCamera>();
            }
            if (cameraCachedRef)
            {
                cameraCachedRef.ApplyLensUpgrade(null);
            }
            // Detached: destroying the part later leaves the camera and its next lens alone.
            cachedInteractable = null;
        }  
    }
}

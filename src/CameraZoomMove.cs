/*
 * Zooms by sliding the camera pivot along local z, from MinZoom at zoomValue 0 to MaxZoom at 1.
 */
using UnityEngine;

public class CameraZoomMove : CameraZoomBehaviour
{
    public override void HandleZoom(float zoomValue, LensModifierData lensModifierData)
    {
        cameraRef.CameraPivot.transform.localPosition = new Vector3(0, 0, Mathf.Lerp(lensModifierData.MinZoom, lensModifierData.MaxZoom, zoomValue));
    }
}

/*
 * Zooms by moving the camera object forward to the interpolated distance, stopping at the first
 * zoomLayer obstacle on the pivot's forward ray.
 */
using UnityEngine;

public class CameraZoomMoveWithRaycast : CameraZoomBehaviour
{
    private RaycastHit hit;
    [SerializeField] private LayerMask zoomLayer;
    [SerializeField] private bool blackoutIfZoom;

    public override void HandleZoom(float zoomValue, LensModifierData modifierData)
    {
        float calculatedZoom = Mathf.Lerp(modifierData.MinZoom, modifierData.MaxZoom, zoomValue);
        Vector3 localCameraZoomPosition = new Vector3(0, 0, calculatedZoom);
        if (Physics.Raycast(cameraRef.CameraPivot.position, cameraRef.CameraPivot.forward, out hit, calculatedZoom, zoomLayer.value))
        {
            if (blackoutIfZoom)
                cameraRef.BlackOut(true);
            localCameraZoomPosition = cameraRef.transform.InverseTransformPoint(hit.point);
        }
        else
        {
            // Any clear ray turns blackout off.
            cameraRef.BlackOut(false);
        }
        cameraRef.CameraObject.transform.localPosition = localCameraZoomPosition;
    }
}

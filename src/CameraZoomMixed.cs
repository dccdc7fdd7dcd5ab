/*
 * Zooms by cropping the displayed render texture. When a zoomLayer obstacle lies within MinZoom
 * ahead of the pivot, it shows the widest view and pulls the camera object up to the obstacle
 * instead. OnDrawGizmos draws the view line using the hit stored by the last HandleZoom call.
 */
using UnityEngine;

public class CameraZoomMixed : CameraZoomBehaviour
{
    [SerializeField] private float _multiplier = 0.1f;
    [SerializeField] private float spacingRadious = 0.1f;
    private RaycastHit hit;
    [SerializeField] private LayerMask zoomLayer;
    private Transform transformHit;
    [SerializeField] private bool ClampResult;
    [SerializeField] private bool resetCameraToZero;

    public override void HandleZoom(float zoomValue, LensModifierData modifierData)
    {
        // Example: MinZoom 1, MaxZoom 5, multiplier 0.1 and zoomValue 0.5 give Lerp(0.1, 0.5, 0.5)
        // = 0.3, so the width is 0.7 and the margins are 0.15.
        float calculatedZoom = 1 - Mathf.Lerp(modifierData.MinZoom * _multiplier, modifierData.MaxZoom * _multiplier, zoomValue);
        // Without clamping, a scaled zoom above 1 gives a negative width.
        if (ClampResult)
            calculatedZoom = Mathf.Clamp01(calculatedZoom);
        float displayMargins = (1 - calculatedZoom) / 2;
        if (Physics.Raycast(cameraRef.CameraPivot.position, cameraRef.CameraPivot.forward, out hit, modifierData.MinZoom, zoomLayer.value))
        {
            // An obstacle within MinZoom shows the widest view: MinZoom's visible width, centred.
            calculatedZoom = 1 - modifierData.MinZoom * _multiplier;
            displayMargins = (1 - calculatedZoom) / 2;
            transformHit = hit.transform;
            float distance = 0;
            if (!resetCameraToZero)
                distance = (Vector3.Distance(hit.point, cameraRef.CameraPivot.position) - spacingRadious);
            cameraRef.CameraObject.transform.localPosition = new Vector3(0, 0, distance);
        }
        else
        {
            transformHit = null;
            // With no hit, the camera object returns to the camera's minimum zoom distance.
            cameraRef.CameraObject.transform.localPosition = new Vector3(0, 0, cameraRef.GetMinZoomDistance());
        }
        cameraRef.DisplayTextureImage.uvRect = new Rect(displayMargins, displayMargins, calculatedZoom, calculatedZoom);
    }

    private void OnDrawGizmos()
    {
        if (!cameraRef) return;
        Gizmos.color = Color.cyan;
        Vector3 from = cameraRef.CameraPivot.position;
        Vector3 to = cameraRef.CameraObject.transform.position;
        // transformHit is set only when the last raycast hit, so hit.point belongs to that call.
        if (transformHit)
            to = hit.point;
        Gizmos.DrawLine(from, to);
    }
}

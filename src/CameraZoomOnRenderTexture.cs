/*
 * Zooms digitally by shrinking a centred UV rect on the display image; for example, MinZoom 2,
 * MaxZoom 8 and zoomValue 0 give a width of 0.8 with 0.1 margins.
 */
using UnityEngine;

public class CameraZoomOnRenderTexture : CameraZoomBehaviour
{
    [SerializeField] private float _multiplier = 0.1f;

    public override void HandleZoom(float zoomValue, LensModifierData modifierData)
    {
        float calculatedZoom = 1 - Mathf.Lerp(modifierData.MinZoom * _multiplier, modifierData.MaxZoom * _multiplier, zoomValue);
        float displayMargins = (1 - calculatedZoom) / 2;
        cameraRef.DisplayTextureImage.uvRect = new Rect(displayMargins, displayMargins, calculatedZoom, calculatedZoom);
    }
}

/*
 * Asset that wraps one LensModifierData value as a CameraDataModifier.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "LensData_", menuName = "Camera/Lens Data")]
public class LensModifierDataObject : CameraDataModifier
{
 public LensModifierData cameraModifierData;
}

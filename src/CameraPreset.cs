/*
 * Asset holding a camera rig setup: the pivot's rotation and offset, the camera's offset and
 * rotation under it, perspective and orthographic lens values, and a look-at-center flag.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CameraPreset", menuName = "Screenshot Tool/Camera Preset")]
public class CameraPreset : ScriptableObject
{
    public bool isOrthographic = false;

    public Vector3 pivotRotationEuler = new Vector3(0, 180, 0);

    public Vector3 pivotLocalPosition = new Vector3(0, 0, 0);

    public Vector3 cameraLocalPosition = new Vector3(0, 0, -3f);

    public Vector3 cameraLocalRotationEuler = new Vector3(0, 0, 0);

    public float fieldOfView = 60f;
    
    public float orthographicSize = 2f;

    public bool alwaysLookAtCenter = true;
}

/*
 * Hands the camera pivot over to its smoothing components by unparenting it, and restores the
 * rigid link on removal. OnAttach stores the camera in cachedCamera, which OnDetach reads instead
 * of its own argument, so detaching only undoes an attach that succeeded.
 */
using UnityEngine;

public class CameraRotationStabilizer : CameraStabilizeMod
{
    [SerializeField] private float rotationSpeed = 10f;

    public override void OnAttach(HandheldCamera cameraRef)
    {
        if (cameraRef)
        {
            cachedCamera = cameraRef;
            cameraRef.CameraPivot.GetComponent<SmoothFollow>().enabled = true;
            SmoothRotation smoothHead = cameraRef.CameraPivot.GetComponent<SmoothRotation>();
            smoothHead.SetRotationOptions(true, Vector3.one, rotationSpeed);
            smoothHead.enabled = true;
            // Once unparented, the pivot no longer moves rigidly with the body, so SmoothFollow
            // and SmoothRotation drive it.
            cameraRef.CameraPivot.SetParent(null);
        }
    }

    public override void OnDetach(HandheldCamera cameraRef)
    {
        if (cachedCamera)
        {
            cachedCamera.CameraPivot.GetComponent<SmoothFollow>().enabled = false;
            cachedCamera.CameraPivot.GetComponent<SmoothRotation>().enabled = false;
            cachedCamera.CameraPivot.SetParent(cachedCamera.CameraBody);
            // Runs after reparenting, so the zero pose snaps the pivot back onto CameraBody.
            cachedCamera.CameraPivot.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
        }
    }
}

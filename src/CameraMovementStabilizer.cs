/*
 * A stabilizer part that, while attached, lets the camera body trail the camera. It does this by
 * unparenting the body and enabling its SmoothFollow and SmoothRotation. On detach it restores the
 * body under the camera.
 */
using DG.Tweening;
using Fusion;
using UnityEngine;

public class CameraMovementStabilizer : CameraStabilizeMod
{
    [SerializeField]
    private float smoothingMultiplier = 1;

    [SerializeField] float _debugMultiplier = 4;
    [SerializeField]
    private float _threshold;



    [SerializeField]
    float motionSpeed = 10;

    [SerializeField]
    float rotationSpeed = 10;



    public override void OnAttach(HandheldCamera cameraRef)
    {
        if (cameraRef)
        {
            cachedCamera = cameraRef;
            var follow = cameraRef.CameraBody.GetComponent<SmoothFollow>();
            var rotator = cameraRef.CameraBody.GetComponent<SmoothRotation>();
            follow.SetFollowOptions(true, motionSpeed);
            follow.enabled = true;

            rotator.SetRotationOptions(true, Vector3.one, rotationSpeed);
            rotator.enabled = true;

            // Unparenting comes after the smoothers are set up, so the body stops inheriting the
            // camera's motion and only the smoothers move it.
            cameraRef.CameraBody.SetParent(null);
        }


    }

    public override void OnDetach(HandheldCamera cameraRef)
    {
        if (cachedCamera)
        {
            var follow = cachedCamera.CameraBody.GetComponent<SmoothFollow>();
            var rotator = cachedCamera.CameraBody.GetComponent<SmoothRotation>();
            follow.SetFollowOptions(false, motionSpeed * 10);
            follow.enabled = false;

            rotator.enabled = false;

            // Reparenting and then zeroing the local pose snaps the body back exactly onto the
            // camera.
            cachedCamera.CameraBody.SetParent(cachedCamera.transform);
            cachedCamera.CameraBody.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
            cachedCamera = null;
        }
    }
}

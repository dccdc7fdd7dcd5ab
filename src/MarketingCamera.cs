/*
 * Points the SmoothFollow and SmoothRotation on this object at one target, taking the first
 * MarketingCameraTarget in the scene on each enable.
 */
using Oculus.Interaction.PoseDetection;
using Unity.XR.CoreUtils;
using UnityEngine;

public class MarketingCamera : MonoBehaviour
{
    [SerializeField] private bool _consistentHeight = true;
    [SerializeField] private float _followSpeed=10f;
    [SerializeField] private float _roationSpeed=1f;
    /// <summary>
    /// Per-axis multiplier on the target's Euler angles; the default zeroes roll.
    /// </summary>
    [SerializeField] private Vector3 _rotateVector = new Vector3(1, 1, 0);

    SmoothFollow follower;
    SmoothRotation rotator;
    OVRManager oVRManager;

    /// <summary>
    /// Components are fetched in Awake, which runs before OnEnable, so SetReference can use them.
    /// </summary>
    private void Awake() {
        follower = GetComponent<SmoothFollow>();
        rotator= GetComponent<SmoothRotation>();
    }

    private void OnEnable() {

        var target = FindFirstObjectByType<MarketingCameraTarget>();
        if (target != null)
            SetReference(target.transform);
    }

    public void SetReference(Transform target) {
        follower.SetTargetTransform(target);
        
        follower.SetFollowOptions(transform != null, _followSpeed, _consistentHeight);
        rotator.SetTargetTransform(target);
        // Smooth rotation is on only while a target is given.
        rotator.SetRotationOptions(target!=null, _rotateVector, _roationSpeed);


    }

}

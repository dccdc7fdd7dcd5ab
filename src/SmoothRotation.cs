/*
 * Turns this transform toward the followed transform's rotation, either instantly or by a
 * per-frame lerp after scaling each Euler angle by a filter vector.
 */
using UnityEngine;

public class SmoothRotation : Easer
{
    [SerializeField] bool _smoothRotate;
    [SerializeField] Vector3 m_filterVector = Vector3.one;
    
    Quaternion targetRotation;
    Vector3 stabilized;

    public void SetRotationOptions(bool smoothMovement, Vector3 filterVector, float speed = 10f ) {
        this._smoothRotate = smoothMovement;
        this.easingSpeed = speed;
        this.m_filterVector =filterVector;
        
    }
    private void Update() {
        if (!_transformToFollow)
            return;

        targetRotation = _transformToFollow.rotation;


        if (!_smoothRotate) {
            transform.rotation = targetRotation;
            return;
        }

            stabilized = targetRotation.eulerAngles;
        // A filter of (1,1,0) keeps pitch and yaw and zeroes roll.
        stabilized.x = stabilized.x * m_filterVector.x;
        stabilized.y = stabilized.y * m_filterVector.y;
        stabilized.z = stabilized.z * m_filterVector.z;
        
        targetRotation = Quaternion.Euler(stabilized);

        // The gap is the distance between Euler-angle vectors in degrees. Within the threshold it
        // snaps; otherwise it lerps by speed×deltaTime, so a factor of 1×0.016 moves 1.6% of the
        // way.
        distance = Vector3.Distance(transform.rotation.eulerAngles, stabilized);
        if(distance >threshold) {
            transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, easingSpeed * Time.deltaTime);
        }
        else {
            transform.rotation = targetRotation;
        }
    }
}

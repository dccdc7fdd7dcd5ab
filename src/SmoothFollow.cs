/*
 * Eases this transform toward the followed transform each frame, or jumps straight to it when
 * smoothing is off. With ConsistentHeight, the vertical target is the fixed TargetHeight instead
 * of the target's own height.
 */
using UnityEngine;

public class SmoothFollow : Easer
{
    [SerializeField] private bool followSmoothly;
    [SerializeField] public float TargetHeight = 0.25f;
    [SerializeField] public bool ConsistentHeight = true;
   
    /// <summary>
    /// When only the smoothing flag is given, speed defaults to 10 and height retention to off.
    /// </summary>
    public void SetFollowOptions(bool smoothMovement, float speed = 10f, bool retainHeight = false) {
        followSmoothly = smoothMovement;
        easingSpeed = speed;
        ConsistentHeight = retainHeight;

    }

    private void Update() {

        if (!_transformToFollow)
            return;

        if (!followSmoothly && _transformToFollow)  {
            transform.position = _transformToFollow.position;
            return;
        }


        if (transform.position != _transformToFollow.position)
        {

            // Distance is measured before this frame's step and decides the snap below.
            distance = Vector3.Distance(_transformToFollow.position, transform.position);
            // Each axis moves by its gap times speed×deltaTime; at speed 10 and 0.02 s, a 5 m gap
            // shrinks by 1 m.
            float valueX = GetEaseValue(transform.position.x, _transformToFollow.position.x, easingSpeed * Time.deltaTime);
            float valueY = GetEaseValue(transform.position.y, (ConsistentHeight) ? TargetHeight: _transformToFollow.position.y, easingSpeed * Time.deltaTime);
            float valueZ = GetEaseValue(transform.position.z, _transformToFollow.position.z, easingSpeed * Time.deltaTime);
            easeVector = new Vector3(valueX, valueY, valueZ);

            transform.position += easeVector;

            // Snapping keeps the fixed TargetHeight when ConsistentHeight is set.
            if (distance < threshold)
            {
                transform.position = ConsistentHeight ? new Vector3(_transformToFollow.position.x, TargetHeight, _transformToFollow.position.z) : _transformToFollow.position;
            }
        }
    }

}

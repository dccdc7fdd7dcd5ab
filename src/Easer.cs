/*
 * Base for components that ease this transform toward a followed one; subclasses share the
 * threshold, the speed and the scratch fields.
 */
using UnityEngine;

public class Easer : MonoBehaviour
{

    [Header("Easing options"), SerializeField] protected float threshold = 0.01f;

    [SerializeField, Range(0, 100f)]
    protected float easingSpeed = 10f;

    [SerializeField] protected Transform _transformToFollow;

    protected float distance;
    protected Vector3 easeVector;

    /// <summary>
    /// The step is the gap scaled by the factor, so moving from 0 toward 10 with a factor of 0.2
    /// returns 2.
    /// </summary>
    protected float GetEaseValue(float localValue, float targetValue, float easeSpeed) {
        return (targetValue - localValue) * easeSpeed;
    }

    public void SetTargetTransform(Transform value) {
        _transformToFollow = value; 
    }
}

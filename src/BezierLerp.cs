/*
 * Draws a white 0.1-radius gizmo sphere at fraction t along the Bezier curve between objectA and
 * objectB.
 */
using UnityEngine;

public class BezierLerp : MonoBehaviour
{
    public GameObject objectA;
    public GameObject objectB;
    [Range(0.0f, 1.0f)]
    public float t;
    public float distanceDivider = 2f;

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(1f, 1f, 1f, 1.0f);
        Gizmos.DrawSphere(BezierUtilities.BezierLerp(objectA.transform, objectB.transform, t, distanceDivider), 0.1f);
    }
}

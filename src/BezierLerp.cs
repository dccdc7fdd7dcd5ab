using UnityEngine;

public class BezierLerp : MonoBehaviour
{
    public GameObject objectA;
    public GameObject objectB;
    [Range(0.0f, 1.0f)]
    public float t;
    public float distanceDivider = 2f;

    /// <summary>
    /// Runs only in the editor. Both objects must be assigned, or every gizmo pass throws.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = new Color(1f, 1f, 1f, 1.0f);
        BezierUtilities.GetControlPointsOf(objectA.transform, objectB.transform, out var positionA, out var positionB, out var controlA, out var controlB, distanceDivider);
        Gizmos.DrawSphere(BezierUtilities.GetBezierPointAt(positionA, controlA, controlB, positionB, t), 0.1f);
    }
}

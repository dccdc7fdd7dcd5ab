/*
 * Samples a cubic Bezier curve between two transforms: GetControlPointsOf derives the inner
 * control points from each transform's forward axis, and BezierLerp passes them with the end
 * positions to GetBezierPointAt.
 */
using UnityEngine;

public static class BezierUtilities
{
    public static void GetControlPointsOf(
     Transform pointA, Transform pointB,
     out Vector3 positionA, out Vector3 positionB,
     out Vector3 controlA, out Vector3 controlB,
     float distanceDivider = 2.0f)
    {
        positionA = pointA.position;
        positionB = pointB.position;

        float distance = Vector3.Distance(positionA, positionB);

        // Handle length scales with the gap: points 10 apart with divider 2 put this control point
        // 5 units ahead of A.
        controlA = positionA + pointA.forward * (distance / distanceDivider);

        // Negated so the curve arrives at B moving along B's forward axis.
        controlB = positionB + pointB.forward * -1f * (distance / distanceDivider);
    }

    public static Vector3 GetBezierPointAt(Vector3 a, Vector3 b, Vector3 c, Vector3 d, float t)
    {
        // Vector3.Lerp clamps t, so a t outside 0..1 stays at a or d.
        Vector3 ab = Vector3.Lerp(a, b, t);
        Vector3 bc = Vector3.Lerp(b, c, t);
        Vector3 cd = Vector3.Lerp(c, d, t);
        Vector3 abbc = Vector3.Lerp(ab, bc, t);
        Vector3 bccd = Vector3.Lerp(bc, cd, t);

        return Vector3.Lerp(abbc, bccd, t);
    }

    public static Vector3 BezierLerp(Transform pointA, Transform pointB, float percentage, float distanceDivider = 2f)
    {
        Vector3 positionA;
        Vector3 positionB;
        Vector3 controlA;
        Vector3 controlB;
        BezierUtilities.GetControlPointsOf(pointA, pointB, out positionA, out positionB, out controlA, out controlB, distanceDivider);
        return BezierUtilities.GetBezierPointAt(positionA, controlA, controlB, positionB, percentage);
    }
}

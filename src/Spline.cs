using UnityEngine;

// A Bezier path through its points; each point's forward sets the curve's direction there (BezierUtilities).
public class Spline : MovementStep
{
    public Transform[] points;

    private float[] pointDistances;

    public void UpdatePointDistance()
    {
        pointDistances = new float[points.Length - 1];
        for (int i = 0; i < pointDistances.Length; i++)
        {
            pointDistances[i] = Vector3.Distance(points[i].position, points[i + 1].position);
        }
    }

    // Distance from point index to the next one.
    public float GetPointDistance(int index)
    {
        if (pointDistances == null)
            UpdatePointDistance();

        return pointDistances[index];
    }
}

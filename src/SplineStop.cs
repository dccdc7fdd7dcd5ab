/*
 * Step marking a stop, with zero length and no gizmo; resumeAutomatically defaults to true.
 */
using UnityEngine;

public class SplineStop : MovementStep
{
    public bool resumeAutomatically = true;

    public override float GetLength()
    {
        return 0;
    }

    public override void DrawStep()
    {
    }
}

/*
 * An exit point that adds itself to the bird manager's shared DespawnPoints collection while
 * enabled. It can re-anchor its exit path to a given transform.
 */
using System.Collections.Generic;
using UnityEngine;

public class DespawnPoint : MonoBehaviour
{
    [SerializeField]
    public SplineGroup ReferenceGroup;
    private void OnEnable()
    {
        BirdBehaviourManager.DespawnPoints.Add(this);
    }
    private void OnDisable()
    {
        BirdBehaviourManager.DespawnPoints.Remove(this);
    }
    /// <summary>
    /// Acts only when the first movement step is a Spline. That spline's first point takes the
    /// target's position and facing, then UpdatePointDistance recomputes the spline's stored
    /// distances.
    /// </summary>
    public void GetPointExitAt(Transform target)
    {
        if (ReferenceGroup.MovementSteps.Length > 0)
        {
            if (ReferenceGroup.MovementSteps[0] is Spline)
            {
                Spline spline = ReferenceGroup.MovementSteps[0] as Spline;
                spline.points[0].transform.position = target.transform.position;
                spline.points[0].transform.forward = target.transform.forward;
                spline.UpdatePointDistance();
            }
        }
    }
}

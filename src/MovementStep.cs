/*
 * Base spline step whose length is zero and whose drawing does nothing unless overridden;
 * AnimationStep pairs a step with a duration.
 */
using System;
using UnityEngine;


[ExecuteInEditMode]
[SelectionBase]
public class MovementStep : MonoBehaviour
{
    public Transform StepControlPoint;

    public virtual float GetLength()
    {
        return 0f;
    }

    public virtual void DrawStep()
    {
    }
}

[Serializable]
public class AnimationStep
{
    public MovementStep step;
    public float stepTime = 1.0f;
}

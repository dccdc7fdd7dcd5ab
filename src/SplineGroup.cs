/*
 * Collects MovementStep components from the object's children in child order and draws each one's
 * gizmo while the object is selected.
 */
using UnityEngine;


public class SplineGroup : MonoBehaviour
{
    public MovementStep[] MovementSteps;

    private void Awake()
    {
        // An assigned array is kept; only an empty one is rebuilt from the children.
        if (MovementSteps.Length == 0) ReferencePoints();
    }

    void ReferencePoints()
    {
        MovementSteps = new MovementStep[transform.childCount];

        for (int i = 0; i < MovementSteps.Length; i++)
        {
            MovementSteps[i] = transform.GetChild(i).GetComponent<MovementStep>();
        }
    }


    void Reset()
    {
        ReferencePoints();
    }

    void OnValidate()
    {
    }


    void OnDrawGizmosSelected()
    {
        foreach (var step in MovementSteps)
        {
            if (step == null)
            {
                // A null slot triggers a rebuild and stops drawing for this pass.
                ReferencePoints();
                break;
            }

            step.DrawStep();
        }
    }
}

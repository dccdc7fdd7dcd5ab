/*
 * While enabled, this component is in BirdBehaviourManager's pool of free behaviours; disabling it
 * takes it out. Birds look up its type and the SplineGroup on the same object.
 */
using UnityEngine;

public class BirdBehavior : MonoBehaviour
{
    [SerializeField] private BirdBehaviorType behaviorType;

    private void OnEnable()
    {
        BirdBehaviourManager.AddBehaviour(this);
    }

    private void OnDisable()
    {
        BirdBehaviourManager.RemoveBehaviour(this);
    }

    public SplineGroup GetBehaviorSpline()
    {
        return GetComponent<SplineGroup>();
    }

    public BirdBehaviorType GetBirdBehaviorType()
    {
        return behaviorType;
    }
}

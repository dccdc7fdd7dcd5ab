/*
 * StartMoving restarts one coroutine that walks the group's movement steps in order. It sets an
 * animation from the group's BirdBehavior, then from each step's BirdAnimationStep, moves through
 * each Spline segment, and waits at each SplineStop. At the end it clears its handle and raises
 * OnAnimationEnd; ShutdownFollow stops it early without raising that event.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

// Moves its transform along a SplineGroup's steps: Bezier paths at a set speed, pauses at stops.
public class SplineFollower : MonoBehaviour
{
    public SplineGroup splineGroup;
    public GameplayBird GPBird;
    public Animator directAnimator;

    [SerializeField] private float speed = 2f;
    [SerializeField] private float stopTime = 3f;

    public UnityEvent OnAnimationEnd;

    private Coroutine followRoutine;

    private void Awake()
    {
        // Replaces any GameplayBird set in the Inspector; if this object has none, SetAnimation
        // skips it.
        GPBird = GetComponent<GameplayBird>();
    }

    public void SetGroupReference(SplineGroup group)
    {
        splineGroup = group;
    }

    public void StartMoving()
    {
        // Stopping first keeps two routines from moving the transform at once.
        ShutdownFollow();
        followRoutine = StartCoroutine(FollowRoutine());
    }

    public void ShutdownFollow()
    {
        if (followRoutine != null)
        {
            StopCoroutine(followRoutine);
            followRoutine = null;
        }
    }

    private IEnumerator FollowRoutine()
    {
        // splineGroup must be set, through the Inspector or SetGroupReference, before StartMoving.
        if (splineGroup.TryGetComponent(out BirdBehavior behavior))
            SetAnimation(behavior.GetBirdBehaviorType());

        foreach (MovementStep step in splineGroup.MovementSteps)
        {
            if (step.TryGetComponent(out BirdAnimationStep animationStep))
                SetAnimation(animationStep.GetRandomBehaviourForThisStep());

            if (step is Spline spline)
            {
                for (int i = 0; i < spline.points.Length - 1; i++)
                {
                    // Time follows segment length: a 6-unit segment at speed 2 takes 3 seconds, so
                    // t rises by deltaTime / 3 each frame. A zero-length segment gets an infinite
                    // step and lasts one frame.
                    float duration = spline.GetPointDistance(i) / speed;
                    for (float t = 0f; t < 1f; t += Time.deltaTime / duration)
                    {
                        MoveTo(BezierUtilities.BezierLerp(spline.points[i], spline.points[i + 1], t));
                        yield return null;
                    }
                }
                // Snaps onto the last point, because the t < 1 loops stop short of it.
                MoveTo(spline.points[spline.points.Length - 1].position);
            }
            else if (step is SplineStop stop)
            {
                // A stop that does not resume keeps the bird there until the follow is shut down.
                while (!stop.resumeAutomatically)
                    yield return null;

                // Each stop, once released, holds for stopTime seconds of scaled time.
                yield return new WaitForSeconds(stopTime);
            }
        }

        // Cleared before the event, so that a listener calling StartMoving keeps its new handle,
        // which clearing afterwards would lose.
        followRoutine = null;
        OnAnimationEnd.Invoke();
    }

    private void MoveTo(Vector3 position)
    {
        // The bird faces along the step just taken; a zero step keeps the current rotation instead
        // of asking LookRotation for a zero vector.
        Vector3 direction = position - transform.position;
        if (direction != Vector3.zero)
            transform.rotation = Quaternion.LookRotation(direction);

        transform.position = position;
    }

    private void SetAnimation(BirdBehaviorType type)
    {
        if (GPBird)
            GPBird.SetAnimation(type);

        if (directAnimator)
            directAnimator.Play(type.ToString());
    }
}

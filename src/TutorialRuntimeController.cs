/*
 * Base for per-step tutorial helpers. Initialize records the step and director, and when the step
 * has a positive inaction time it starts a timeout that Update checks each frame. Subclasses call
 * CompletePlayerAction or FailPlayerAction, which stop the timeout and send the director to the
 * next step or the failure step.
 */
using UnityEngine;

public class TutorialRuntimeController : MonoBehaviour
{
    float startTime;
    float failureTime;
    bool isWaitingForAction;

    TutorialStep step;
    TutorialDirector director;

    public virtual void Initialize(TutorialStep step, TutorialDirector director)
    {
        this.step = step;
        startTime = Time.time;
        this.director = director;
        failureTime = step.InnactionFailureTime;

        // Zero or a negative value, such as the default -1, means no timeout.
        if (step.InnactionFailureTime > 0)
            isWaitingForAction = true;
    }

    public virtual void FailPlayerAction()
    {
        isWaitingForAction = false;
        // Without a step, nothing is sent to the director.
        if (step)
            director.JumpTo(step.StepOnFailure);
    }

    public virtual void OnStepEnded()
    {

    }

    //needed because steps dont have to be completed on the frame that they are set, cause time lag.
    public void SetStartTime(float time, float timeoutTime)
    {
        startTime = time;
        failureTime = timeoutTime;
        isWaitingForAction = timeoutTime > 0;
    }

    protected void Update()
    {
        if (isWaitingForAction == false)
            return;

        // For example, a step started at 12 s with a failure time of 5 fails from 17 s on.
        if (Time.time >= startTime + failureTime)
            FailPlayerAction();
    }

    public virtual void CompletePlayerAction()
    {
        isWaitingForAction = false;
        if (step)
            director.NextStep();
    }
}

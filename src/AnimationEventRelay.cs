using UnityEngine;

/*
  This file is here to invoke methods that need to be called by animation events
*/


public class AnimationEventRelay : MonoBehaviour
{
    public UnityEngine.Events.UnityEvent OnAnimationStarted, OnAnimationEnded;

    /// <summary>
    /// Animation events call these by method name, so renaming one breaks those events without a
    /// compile error.
    /// </summary>
    public void AnimationEnd()
    {
        OnAnimationEnded.Invoke();
    }
    public void AnimationStart()
    {
        OnAnimationStarted.Invoke();
    }
}

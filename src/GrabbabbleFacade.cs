/*
 * Turns the GrabInteractable's state changes into OnGrabbed and OnReleased events and an IsGrabbed
 * flag: entering Select from Normal or Hover is a grab, leaving Select for Normal or Hover is a
 * release.
 */
using Oculus.Interaction;
using UnityEngine;
using UnityEngine.Events;

public class GrabbabbleFacade : MonoBehaviour
{
    [SerializeField] private GrabInteractable grabInteractable;
    public UnityEvent OnGrabbed;
    public UnityEvent OnReleased;
    public bool IsGrabbed;

    [SerializeField] private bool usePositionWhenGrabbed = false;
    [SerializeField] private Transform referenceGrabTransformLeft;
    [SerializeField] private Transform referenceGrabTransformRight;

    private void Awake()
    {
        // Falls back to the first GrabInteractable on this object or its children when none is
        // assigned.
        if (!grabInteractable)
            grabInteractable = GetComponentInChildren<GrabInteractable>();
    }

    public void SetUseGrabbablePosition(bool value)
    {
        if (value)
            grabInteractable.InjectOptionalGrabSource(referenceGrabTransformRight);
        else
            grabInteractable.InjectOptionalGrabSource(null);
    }

    private void OnEnable()
    {
        grabInteractable.WhenStateChanged += HandleOVRGrabbableStateChange;
    }

    private void OnDisable()
    {
        grabInteractable.WhenStateChanged -= HandleOVRGrabbableStateChange;
    }

    private void HandleOVRGrabbableStateChange(InteractableStateChangeArgs args)
    {
        switch (args.PreviousState)
        {
            case InteractableState.Normal:
            case InteractableState.Hover:
                if (args.NewState == InteractableState.Select)
                {
                    // Listeners run before IsGrabbed changes, so they still read the old value.
                    OnGrabbed.Invoke();
                    IsGrabbed = true;
                }
                break;
            case InteractableState.Select:
                switch (args.NewState)
                {
                    case InteractableState.Normal:
                    case InteractableState.Hover:
                        OnReleased.Invoke();
                        IsGrabbed = false;
                        break;
                }
                // Transitions involving any other state, such as Disabled, fire nothing and leave
                // IsGrabbed as it was.
                break;
        }
    }
}

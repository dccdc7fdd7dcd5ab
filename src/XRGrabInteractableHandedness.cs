/*
 * Grab interactable that picks its attach point by the grabbing hand: left interactors use
 * LeftGrabAttach, right ones RightGrabAttach, and an unset attach point or any other handedness
 * falls back to the base attach transform.
 */
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit.Interactables;
using UnityEngine.XR.Interaction.Toolkit.Interactors;

public class XRGrabInteractableHandedness : XRGrabInteractable
{
    [SerializeField] private Transform LeftGrabAttach;
    [SerializeField] private Transform RightGrabAttach;

    public override Transform GetAttachTransform(IXRInteractor interactor)
    {
        if (interactor.handedness == InteractorHandedness.Left && LeftGrabAttach != null)
        {
            return LeftGrabAttach;
        }
        if (interactor.handedness == InteractorHandedness.Right && RightGrabAttach != null)
        {
            return RightGrabAttach;
        }

        return base.GetAttachTransform(interactor);
    }
}

/*
 * Scene gizmo that links a SnapInteractor to the interactable it has selected, or else to the one
 * it hovers.
 */
using Oculus.Interaction;
using UnityEngine;

[ExecuteAlways]
public class SnapInteractorDebugGizmo : MonoBehaviour
{
    [SerializeField] private SnapInteractor interactor;

    private void Reset()
    {
        // Searches inactive children too, so a disabled interactor is still found.
        interactor = GetComponentInChildren<SnapInteractor>(true);
    }

    private void OnDrawGizmos()
    {
        if (!interactor) return;

        SnapInteractable selected = interactor.SelectedInteractable;
        SnapInteractable hovered = interactor.Interactable;

        // Pick whichever is most meaningful:
        Transform targetPose = selected ? selected.transform : (hovered ? hovered.transform : null);
        if (!targetPose) return;

        // Red means selected and yellow means only hovered; the small sphere marks the target's
        // position.
        Gizmos.color = selected ? Color.red : Color.yellow;
        Gizmos.DrawLine(interactor.transform.position, targetPose.position);
        Gizmos.DrawWireSphere(targetPose.position, 0.01f);
    }
}

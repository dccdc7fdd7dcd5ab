/*
 * Toggles whether the hand-grab interactables under this object accept grabs by setting each one's
 * MaxInteractors.
 */
using Oculus.Interaction;
using Oculus.Interaction.HandGrab;
using UnityEngine;

public class CustomGrabbable : MonoBehaviour
{
    [SerializeField] private GrabInteractable grabInteractable;
    [SerializeField] private Grabbable grabbable;
    [SerializeField] private HandGrabInteractable[] handGrabs;
    private int maxInteractors = -1;

    private void Awake()
    {
        // Overwrites the serialized array with every HandGrabInteractable on this object and its
        // children.
        handGrabs = GetComponentsInChildren<HandGrabInteractable>();
    }

    public void CanBeGrabbed(bool value)
    {
        foreach (var handGrab in handGrabs)
            handGrab.MaxInteractors = value ? maxInteractors : 0;
    }
}

/*
 * Plays the "Click" trigger on the shutter Animator each time the handheld camera reports a photo.
 * It subscribes in OnEnable and unsubscribes in OnDisable, so disabled shutters do not react.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShutterController : MonoBehaviour
{
    [SerializeField] private Image[] shutterBlades;
    [SerializeField] private Animator animator;

    [SerializeField] private HandheldCamera handheldCamera;

    private void Awake()
    {
        // Replaces any Animator assigned in the inspector with the first one found on this object
        // or its children.
        animator = GetComponentInChildren<Animator>();
    }

    private void OnEnable()
    {
        handheldCamera.OnPhotoTaken.AddListener(OnPhotoTakenListener);
    }

    /// <summary>
    /// The event's int argument is not used.
    /// </summary>
    private void OnPhotoTakenListener(int e)
    {
        HandlePhotoTaken();
    }

    private void HandlePhotoTaken()
    {
        animator.SetTrigger("Click");
    }

    private void OnDisable()
    {
        handheldCamera.OnPhotoTaken.RemoveListener(OnPhotoTakenListener);
    }
}

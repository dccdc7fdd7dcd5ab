/*
 * Tutorial step that makes every lens in the scene grabbable and completes once the handheld
 * camera equips the target lens. The target's lens data is reached through the unlockable item's
 * gameplay object and compared by reference with the equipped data.
 */
using UnityEngine;

public class Interactive_Tutorial_LensExchange : TutorialRuntimeController
{
    [SerializeField]
    UnlockableItem targetLens;

    HandheldCamera handheldCamera;

    public override void Initialize(TutorialStep step, TutorialDirector director)
    {
        base.Initialize(step, director);

        // Every lens found is made grabbable, not only the target one.
        foreach(var lens in GameObject.FindObjectsByType<CameraModifier_Lens>(FindObjectsSortMode.None))
        {
            if(lens.TryGetComponent<CustomGrabbable>(out CustomGrabbable grab))
            {
                grab.CanBeGrabbed(true);
            }
        }

        handheldCamera = FindFirstObjectByType<HandheldCamera>();
        handheldCamera.OnNewLensEquipped.AddListener(CheckLensData);
    }
    void CheckLensData(LensModifierData equippedLens)
    {
        // Null lens data is ignored; it neither completes nor fails the step.
        if (equippedLens == null)
            return;
        Debug.Log($"[{this.GetType()}] Checking lens data {equippedLens.DebugDisplayName}", this);
        if (equippedLens == targetLens.GameplayTarget.GetComponent<CameraModifier_Lens>().lensUpgrade.cameraModifierData)
        {
            Debug.Log($"[{this.GetType()}] Right Lens eqipped", this);
            CompletePlayerAction();
        }
    }

    public override void OnStepEnded()
    {
        // Uses the camera found in Initialize, so Initialize must have run first.
        handheldCamera.OnNewLensEquipped.RemoveListener(CheckLensData);
        Destroy(gameObject);
    }

}

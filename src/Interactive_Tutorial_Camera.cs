/*
 * Tutorial step that completes when the local player grabs the camera. On start it turns on free
 * photos and asks the game manager to move the camera for an interactive step.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class Interactive_Tutorial_Camera : TutorialRuntimeController
{
    [SerializeField]
    UnlockableItem cameraItem;
    [SerializeField]
    UnlockableItem firstLens;

    public override void Initialize(TutorialStep step, TutorialDirector director)
    {
        base.Initialize(step, director);

        PlayerInventory player = PlayerDataManager.Instance.GetLocalPlayer();
        player.GetCallbackManager().OnCameraGrabbed.AddListener(CompletePlayerAction);

        player.SetFreePhotos(true);

        FindFirstObjectByType<BirdSeedGameManager>().MoveCameraTo(TutorialStepType.Interactive);
    }

    public override void OnStepEnded()
    {
        // Removes the listener added in Initialize, so a later grab cannot advance the director
        // from another step.
        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnCameraGrabbed.RemoveListener(CompletePlayerAction);
        Destroy(gameObject);
    }
}

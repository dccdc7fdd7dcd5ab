/*
 * Tutorial step that spawns the target bird through the bird manager and completes on the first
 * photo that contains it. Each photo without the bird uses up one allowed failure, and the step
 * fails when none are left.
 */
using UnityEngine;

public class Interactive_Tutorial_TakePhotoOf : TutorialRuntimeController
{
    [SerializeField]
    int allowedFailedAttempts = 5;
    [SerializeField]
    BirdDefinition targetBird;

    public override void Initialize(TutorialStep step, TutorialDirector director)
    {
        base.Initialize(step, director);

        FindFirstObjectByType<BirdManager>().SpawnBird(targetBird);

        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnPhotoTaken.AddListener(EvaluatePhoto);
    }

    void EvaluatePhoto(PhotoData newPhoto)
    {
        if (newPhoto.HasThisBird(targetBird))
        {
            CompletePlayerAction();
            return;
        }
        else
            allowedFailedAttempts--;

        // With the default 5, the fifth photo without the bird fails the step; a matching photo
        // returns before this check.
        if (allowedFailedAttempts <= 0)
            FailPlayerAction();
    }

    public override void OnStepEnded()
    {
        // Removes the listener before destroying, so a later photo cannot complete another step.
        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnPhotoTaken.RemoveListener(EvaluatePhoto);
        Destroy(gameObject);
    }
}

/*
 * Tutorial step that spawns the target bird on the spline group of the bird behaviour of type
 * Other, and despawns that bird once a photo contains it.
 */
using System.Threading.Tasks;
using UnityEngine;

public class Interactive_Tutorial_SecondEncounter : TutorialRuntimeController
{
    [SerializeField]
    BirdDefinition targetBird;
    [SerializeField]
    GameplayBird spawnedBird;
    [SerializeField]
    SplineGroup splineGroup;

    public override void Initialize(TutorialStep step, TutorialDirector director)
    {
        base.Initialize(step, director);

        var inventory = PlayerDataManager.Instance.GetLocalPlayer();
        inventory.GetCallbackManager().OnPhotoTaken.AddListener(EvaluatePhoto);

        // If no such behaviour is found, splineGroup keeps its serialized value.
        if(BirdBehaviourManager.GetBirdBehaviorOfType(BirdBehaviorType.Other, out var behaviour))
            splineGroup = behaviour.GetComponent<SplineGroup>();

        // SpawnBird is not awaited, so spawnedBird stays null until the spawn finishes;
        // EvaluatePhoto checks for null before despawning.
        SpawnBird();
    }

    async Task SpawnBird()
    {
        spawnedBird = await BirdSpawnManager.Instance.SpawnBirdAndAssignThisSpline(targetBird, splineGroup);
        spawnedBird.TrackLifespan = false;
    }

    void EvaluatePhoto(PhotoData newPhoto)
    {
        if (newPhoto.HasThisBird(targetBird) && spawnedBird != null)
            spawnedBird.Despawn();
    }

    public override void OnStepEnded()
    {
        // Removes the listener, so a later photo cannot despawn a bird for an ended step.
        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnPhotoTaken.RemoveListener(EvaluatePhoto);
    }
}

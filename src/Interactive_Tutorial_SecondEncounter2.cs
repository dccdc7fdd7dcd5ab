/*
 * Tutorial step that spawns the target bird on the spline group of a registered findable location.
 * Once a photo contains that bird, the step despawns it and completes after a delay. The bird's
 * collision box can be resized, and the callback manager is cached so OnStepEnded unhooks from the
 * same one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class Interactive_Tutorial_SecondEncounter2 : TutorialRuntimeController
{
    [SerializeField]
    BirdDefinition targetBird;
    [SerializeField]
    GameplayBird spawnedBird;
    [SerializeField]
    SplineGroup splineGroup;
    [SerializeField]
    BirdBehaviorType birdBehaviorType;

    [SerializeField]
    FindableKey findableKey;

    PlayerCallbackManager _cb;

    [SerializeField]
    float proceedDelay = 2;

    [SerializeField]
    bool _resizeCollisionBox;
    [SerializeField]
    Vector3 _targetSize = Vector3.one;


    public override void Initialize(TutorialStep step, TutorialDirector director)
    {
        base.Initialize(step, director);

        var inventory = PlayerDataManager.Instance.GetLocalPlayer();
        _cb = inventory.GetCallbackManager();
        _cb.OnPhotoTaken.AddListener(EvaluatePhoto);

        // The findable registered under findableKey must carry the SplineGroup that the bird is
        // assigned to.
        Findable targetLocation = FindableRegistry.Find(findableKey);
        splineGroup = targetLocation.GetComponent<SplineGroup>();

        SpawnBird();
    }

    async Task SpawnBird()
    {
        spawnedBird = await BirdSpawnManager.Instance.SpawnBirdAndAssignThisSpline(targetBird, splineGroup);
        spawnedBird.TrackLifespan = false;

        if (_resizeCollisionBox)
        {
            // Only the first BoxCollider found in the bird's hierarchy is resized.
            spawnedBird.GetComponentInChildren<BoxCollider>().size = _targetSize;
        }
    }

    void EvaluatePhoto(PhotoData newPhoto)
    {
        if (newPhoto.HasThisBird(targetBird))
        {
            if (spawnedBird != null)
                spawnedBird.Despawn();

            // Each matching photo starts its own delayed completion. With proceedDelay 2, the step
            // advances two seconds after the photo.
            StartCoroutine(ProceedAfterDelay());
        }
    }

    IEnumerator ProceedAfterDelay()
    {
        yield return new WaitForSeconds(proceedDelay);
        CompletePlayerAction();
    }

    public override void OnStepEnded()
    {
        if (_cb != null)
        {
            _cb.OnPhotoTaken.RemoveListener(EvaluatePhoto);
        }

        // A bird still alive when the step ends is despawned here and the reference is cleared.
        if (spawnedBird != null)
        {
            spawnedBird.Despawn();
            spawnedBird = null;
        }
    }
}

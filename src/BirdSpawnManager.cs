/*
 * Spawns birds on a timer for the state authority and despawns them on request. While spawning is
 * on, each network tick counts mTimer down. When the timer runs out and fewer than BirdManager's
 * MaxBirds are listed, it draws a new interval and spawns a bird. A spawn rolls a definition from
 * today's pool, or from the whole game pool if that fails. It then picks a spline group that fits
 * the bird, spawns the shared prefab at the group's first child and lists it in mSpawnedBirds, so
 * the cap counts it. Despawning removes the object from the list and from the runner.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Fusion;
using UnityEngine;

public class BirdSpawnManager : NetworkBehaviour
{
    [Header("Birds in scene")]
    [SerializeField] private List<NetworkObject> mSpawnedBirds = new List<NetworkObject>();

    [Header("Runtime Values")]
    [SerializeField] private float mTimer;
    [SerializeField] private bool canSpawn;

    /// <summary>
    /// Static handle set in Awake; if several managers wake, the last one to run Awake is kept.
    /// </summary>
    public static BirdSpawnManager Instance;

    void Awake()
    {
        Instance = this;
    }

    #region Even Spawning
    public void StartSpawning()
    {
        canSpawn = true;
    }
    public void StopSpawning()
    {
        canSpawn = false;
    }

    public void DespawnBird(NetworkId birdId)
    {
        // Removing before despawning drops the count at once, so the next tick's cap check can
        // spawn a replacement.
        mSpawnedBirds.Remove( Runner.FindObject(birdId) );
        Runner.Despawn(Runner.FindObject(birdId));
    }
    
    
    public override void FixedUpdateNetwork()
    {
        // Only the state authority spawns, so other peers run nothing here even with canSpawn set.
        if (HasStateAuthority && canSpawn)
        {
            mTimer -= Runner.DeltaTime;
            
            if (mTimer <= 0 && mSpawnedBirds.Count < BirdManager.Instance.MaxBirds)
            {
                // The timer is reset before the spawn is attempted, so a failed roll still waits a
                // full interval before the next try.
                mTimer = BirdManager.Instance.m_SpawnInterval.GetRandom();
                
                TrySpawnFromTable();
            }
        }
    }

    /// <summary>
    /// async void: FixedUpdateNetwork fires it and carries on, and the bird appears when SpawnAsync
    /// finishes on a later frame.
    /// </summary>
    public async void TrySpawnFromTable()
    {
        BirdDefinition rolledBird = null;
        if (BirdManager.Instance.m_TodaysPool)
        {
            rolledBird = BirdManager.Instance.m_TodaysPool.GetRandomBirdRollable();
        }

        if (rolledBird == null)
        {
            // Reached both when there is no daily pool and when that pool's roll returns null.
            Debug.LogError($"[{GetType()}] No daily pool, spawning from all the birds", this);
            rolledBird = BirdManager.Instance.m_GamePool.GetRandomBirdRollable();
        }

        SplineGroup group =
            BirdManager.Instance
                .GetValidRandomSplineGroup(rolledBird); // get a random spline group to assign that fits the bird

        await SpawnBirdAndAssignThisSpline(rolledBird, group);
    }

  
    /// <summary>
    /// Like TrySpawnFromTable but for a chosen definition, and it returns the spawned bird so the
    /// caller can use it.
    /// </summary>
    public async Task<GameplayBird> SpawnBird(BirdDefinition birdDefinition)
    {
        SplineGroup group = BirdManager.Instance
            .GetValidRandomSplineGroup(birdDefinition); // get a random spline group to assign that fits the bird

        return await SpawnBirdAndAssignThisSpline(birdDefinition, group);
    }

    public async Task<GameplayBird> SpawnBirdAndAssignThisSpline(BirdDefinition birdDefinition, SplineGroup splineGroup)
    {
        // A null definition stops here with null before anything is spawned or listed.
        if (birdDefinition == null)
        {
            Debug.Log($"[{GetType()}] Attempted to spawn null bird", this);
            return null;
        }
        
        // Spawn bird
        NetworkObject spawnedObject = await Runner.SpawnAsync(BirdManager.Instance.GetPrefab().gameObject,
            splineGroup.transform.GetChild(0).position,
            splineGroup.transform.GetChild(0).rotation);

        mSpawnedBirds.Add(spawnedObject);

        GameplayBird bird = spawnedObject.GetComponent<GameplayBird>();

        // Lastly Set the mSplineGroup to follow by bird
        bird.SetSplineGroup(splineGroup);

        // BirdID is networked; AfterSpawned ran GameplayBird.SetupBird while it was still empty, so
        // the bird is set up here once it is set.
        bird.BirdID = birdDefinition.itemID;
        // Expiry follows BirdManager.birdsExpire; GameplayBird only counts its lifespan down while
        // this is true.
        bird.TrackLifespan = BirdManager.Instance.birdsExpire;
        bird.transform.name = $"Bird {birdDefinition.DisplayName}";
        // The behaviour comes from the spline group itself, so it matches the path the bird
        // follows.
        bird.TargetBehaviour = splineGroup.GetComponent<BirdBehavior>();
        bird.SetupBird();

        return bird;
    }
    #endregion

    /// <summary>
    /// Builds a fresh list on each call by reading the GameplayBird component off every tracked
    /// object.
    /// </summary>
    [ObsoleteAttribute]
    public List<GameplayBird> GetBirdsInScene()
    {
        List<GameplayBird> values = new List<GameplayBird>();

        foreach (var bird in mSpawnedBirds)
        {
            values.Add(bird.gameObject.GetComponent<GameplayBird>());
        }

        return values;
    }
}

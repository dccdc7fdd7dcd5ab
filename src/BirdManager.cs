/*
 * Keeps two bird tables: a game-wide pool (m_GamePool) whose probabilities are cleared on Start
 * and on quit and then rebuilt from field guides, and a per-day pool (m_TodaysPool) drawn from it.
 * LoadDailyPoolTask compares the stored pool date with today's short-date string. On a match it
 * loads the stored ID-to-count pool through SaveManager; otherwise it calls GenerateDailyPool,
 * which rolls per-rarity counts, fills the rest with commons, draws birds from the game pool and
 * saves the result. Other members look up definitions by ID, choose a spline group through
 * BirdBehaviourManager, and forward spawn requests to BirdSpawnManager. Field guides have to be
 * applied through ModifyBasePoolProbability before the daily pool is generated, or the game pool
 * falls back to defaultFieldGuide.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AYellowpaper.SerializedCollections;
using Fusion;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// -Manages the system Singleton
/// -Generates a pool of birds to be avaliable for gameplay. 
/// </summary>
public class BirdManager : MonoBehaviour
{
    #region Deprecated

    /// <summary>
    /// Holds every bird in the build. Its probabilities are cleared in Start, so they come only
    /// from ModifyBasePoolProbability or from the defaultFieldGuide fallback in GenerateDailyPool.
    /// </summary>
    [Header("Game Data")]
    [Tooltip("Birds avaliable in this build of the game")]
    [SerializeField] public SpawnTable m_GamePool;
    /// <summary>
    /// Stays null until GenerateDailyPool or LoadDailyPoolFromDB creates a new SpawnTable;
    /// GetBirdFromTodaysPool and GetTodaysBirds test for that null.
    /// </summary>
    [Header("This is the pool of birds avaliable for TODAY")]
    [SerializeField] public SpawnTable m_TodaysPool;
    /// <summary>
    /// Raised after a pool is generated, and again by LoadDailyPoolTask after a stored pool is
    /// loaded.
    /// </summary>
    [Space] public UnityEvent OnDailyPoolUpdated;
    [SerializeField] private GameplayBird m_GameplayBirdPrefab;


    [Space]
    [Header("Session options")]
    [Tooltip("Select how many birds of every type you'd like to on a session today")]
    [SerializeField] private List<BirdRandomTarget> dailyBirdsTarget = new List<BirdRandomTarget>();
    [Space]
    [Tooltip("How big will the daily pool be")]
    [SerializeField] private int totalDailyBirds = 10;
    #endregion



    [SerializeField] public FloatRange m_SpawnInterval;

    /// <summary>
    /// Set in Awake with no duplicate check, so a second BirdManager that awakes later replaces the
    /// reference.
    /// </summary>
    public static BirdManager Instance;
    [SerializeField] private FieldGuide defaultFieldGuide;
    
    private void Awake()
    {
        Instance = this;
    }
    private void Start()
    {
        m_GamePool.ClearProbabilities();
    }

    #region Deprecated

    /// <summary>
    /// Builds a rarity-to-count map and hands it to the game pool. Example: totalDailyBirds 10 with
    /// rolls rare 2 and uncommon 3 leaves 5, so common gets 5 (or 5 more if a common target was
    /// rolled too).
    /// </summary>
    public void GenerateDailyPool()
    {
        //Random Roll
        SerializedDictionary<BirdRarity, int> le_dict_of_rarities_today = new SerializedDictionary<BirdRarity, int>();
        int le_birdsLeft = totalDailyBirds;

        foreach (BirdRandomTarget al_target in dailyBirdsTarget)
        {
            int le_random = al_target.intRange.GetRandom();
            // Add is used, so targets are expected to name distinct rarities; only the common
            // entry below merges counts.
            le_dict_of_rarities_today.Add(al_target.targetRarity, le_random);
            // If the rolls add up to more than totalDailyBirds, this goes negative, and that
            // negative number is what common receives.
            le_birdsLeft -= le_random;
            Debug.Log($"[{GetType()}] {al_target.targetRarity}: {le_random}", this);
        }

        if (!le_dict_of_rarities_today.ContainsKey(BirdRarity.common))
        {
            le_dict_of_rarities_today.Add(BirdRarity.common, le_birdsLeft);
        }
        else
        {
            le_dict_of_rarities_today[BirdRarity.common] += le_birdsLeft;
        }

        m_GamePool.InitializeRarityList();

        // With no available birds, for example when no field guide has set any probability since
        // Start cleared them, the default guide is applied and the rarity list is built again.
        if (m_GamePool.AvailableBirds == 0)
        {
            m_GamePool.SetProbabilitiesFromFieldGuide(defaultFieldGuide);
            m_GamePool.InitializeRarityList();
        }
        //Generate a pool of them
        m_TodaysPool = ScriptableObject.CreateInstance<SpawnTable>();
        m_TodaysPool.PopulateList(m_GamePool.GetBirdsOfType(le_dict_of_rarities_today, totalDailyBirds));
        Debug.Log($"[{GetType()}] Saving pool with {m_TodaysPool.Birds.Count} birds",this);

        //Send this pool to the database
        SaveManager.Instance.SaveDailyPool(m_TodaysPool.Birds, DateTime.Now);

        OnDailyPoolUpdated.Invoke();
    }

    /// <summary>
    /// Rebuilds today's pool from the stored bird-ID-to-count map. poolDate is used here only for
    /// logging.
    /// </summary>
    public async Task LoadDailyPoolFromDB(DateTime poolDate)
    {
        string le_myDate = DateTime.Now.ToString(BirdseedDBDataProvider.shortDateFormat);
        string le_poolDate = poolDate.ToString(BirdseedDBDataProvider.shortDateFormat);
        
        Debug.Log($"[{GetType()}] Pool date: {le_poolDate}\n Now: {le_myDate}", this);
        SerializedDictionary<string, int> le_pool = await SaveManager.Instance.GetDailyPool();
        // An empty stored pool leads to a fresh roll instead; GenerateDailyPool raises
        // OnDailyPoolUpdated itself, and LoadDailyPoolTask raises it again after this returns.
        if (le_pool.Count == 0)
        {
            GenerateDailyPool();
            return;
        }
        SerializedDictionary<BirdDefinition, int> le_stringToDefinition = new SerializedDictionary<BirdDefinition, int>();
        foreach (KeyValuePair<string, int> item in le_pool)
        {
            // Each stored string converts implicitly to NetworkString<_64> and is resolved against
            // the full game pool, not against today's pool.
            le_stringToDefinition.Add(GetBirdDefByID(item.Key), item.Value);
        }

        m_TodaysPool = ScriptableObject.CreateInstance<SpawnTable>();
        m_TodaysPool.PopulateList(le_stringToDefinition);
        // Initialize is called on this path so that IsInitialized, which GetValidRarities and
        // GetValidBehaviours check, holds for a loaded pool.
        m_TodaysPool.Initialize();

        #endregion
    }
    #region
    public void AddBirdsToDatabaseWrapper()
    {
        SaveManager.Instance.CreateBirdBehaviourEntries(m_TodaysPool.ToList());
    }
    #endregion
    #region
    /// <summary>
    /// Searches the whole game pool; GetBirdDefByIDFromToday below searches only the daily pool and
    /// needs m_TodaysPool to exist.
    /// </summary>
    public BirdDefinition GetBirdDefByID(NetworkString<_64> key)
    {
        return m_GamePool.GetDefinitionByID(key.ToString());
    }
    public BirdDefinition GetBirdDefByIDFromToday(NetworkString<_64> key)
    {
        return m_TodaysPool.GetDefinitionByID(key.ToString());
    }

    public async Task<UnlockStatus> GetBirdUnlockStatus(BirdDefinition birdDefinition)
    {
        // The saved status value is cast straight to UnlockStatus, so stored values must match
        // that enum's numbering.
        return (UnlockStatus) await SaveManager.Instance.GetStatusOfBird(birdDefinition.itemID);
    }
    #endregion
    public async Task LoadDailyPoolTask(DateTime poolDate)
    {
        string le_myDate = DateTime.Now.ToString(BirdseedDBDataProvider.shortDateFormat);
        string le_poolDate = poolDate.ToString(BirdseedDBDataProvider.shortDateFormat);
        Debug.Log($"[{GetType()}] Pool date: {le_poolDate}\n Now: {le_myDate}", this);
        // Only the formatted dates are compared, so time of day does not matter: a pool saved at
        // 09:00 is reused at 23:00 the same day but rolled again just after midnight.
        if (le_myDate.Equals(le_poolDate))
        {
            Debug.Log($"[{GetType()}] Loading bird pool from DB", this);
            await LoadDailyPoolFromDB(poolDate);
            OnDailyPoolUpdated.Invoke();
        }
        else
        {
            Debug.Log($"[{GetType()}] Making a new daily pool", this);
            GenerateDailyPool();
        }
    }

    public void ModifyBasePoolProbability(FieldGuide guide)
    {
        m_GamePool.SetProbabilitiesFromFieldGuide(guide);
    }

    /// <summary>
    /// When possibleBehaviors is null or empty, the bird takes the same fallbacks as an
    /// unregistered behaviour.
    /// </summary>
    public SplineGroup GetValidRandomSplineGroup(BirdDefinition birdDef)
    {
        
        BirdBehaviorType[] le_behaviors = birdDef.possibleBehaviors;
        BirdBehavior le_bird = null;
        
        if (le_behaviors != null)
        {
            if (le_behaviors.Length !=0)
            {
                // Random.Range with int arguments excludes the upper bound, so any index from 0 to
                // Length-1 can be chosen.
                int le_random = UnityEngine.Random.Range(0, le_behaviors.Length);

                if (BirdBehaviourManager.GetBirdBehaviorOfType(le_behaviors[le_random], out var le_behavior))
                {
                    le_bird = le_behavior;
                }
                else
                {
                    // An unregistered behaviour falls back first to Soaring_Idle and then to any
                    // registered spline group.
                    if (BirdBehaviourManager.GetBirdBehaviorOfType(BirdBehaviorType.Soaring_Idle, out var le_fallback))
                    {
                        le_bird = le_fallback;
                    }
                    else
                    {
                        le_bird = BirdBehaviourManager.GetAnySplineGroup();
                    }
                }
            }
        }
        // Runs only when nothing was chosen above, which happens when possibleBehaviors is null or
        // empty. Because of short-circuit evaluation, the out argument writes into le_bird only in
        // that case.
        if (le_bird == null && !BirdBehaviourManager.GetBirdBehaviorOfType(BirdBehaviorType.Soaring_Idle, out le_bird))
        {
            le_bird = BirdBehaviourManager.GetAnySplineGroup();
        }
        return le_bird.GetComponent<SplineGroup>();
    }

    #region Deprecated
    public void TrySpawnFromTable()
    {
        BirdSpawnManager.Instance.TrySpawnFromTable();
    }
    #endregion
    public void SpawnBird(BirdDefinition birdDefinition)
    {
        BirdSpawnManager.Instance.SpawnBird(birdDefinition);
    }
    public void SpawnBirdAndAssignThisSpline(BirdDefinition birdDefinition, SplineGroup splineGroup)
    {
        BirdSpawnManager.Instance.SpawnBirdAndAssignThisSpline(birdDefinition, splineGroup);
    }

    public GameplayBird GetPrefab()
    {
        return m_GameplayBirdPrefab;
    }

    /// <summary>
    /// Unlike GetValidRandomSplineGroup, a null or empty behaviour list leaves the bird unchanged,
    /// and the only fallback is Soaring_Idle. The result sets both the spline group and
    /// TargetBehaviour.
    /// </summary>
    [Obsolete]
    private void AssignRandomGroup(GameplayBird bird)
    {
        BirdBehaviorType[] le_behaviors = bird.GetPossibleBehaviours();
        if (le_behaviors!=null)
        {
            if (le_behaviors.Length !=0)
            {
                int le_random = UnityEngine.Random.Range(0, le_behaviors.Length);
                BirdBehavior le_bird = null;
                if (BirdBehaviourManager.GetBirdBehaviorOfType(le_behaviors[le_random], out var le_behavior))
                {
                    le_bird = le_behavior;
                }
                else
                {
                    BirdBehaviourManager.GetBirdBehaviorOfType(BirdBehaviorType.Soaring_Idle, out var le_fallback);
                    le_bird = le_fallback;
                }
                
                bird.SetSplineGroup(le_bird.GetComponent<SplineGroup>());
                bird.TargetBehaviour = le_bird;
            }
        }
    }
    
    /// <summary>
    /// Logs an error and returns null while no daily pool exists; otherwise the roll is left to the
    /// pool's GetRandomBirdRollable.
    /// </summary>
    public BirdDefinition GetBirdFromTodaysPool()
    {
        if (m_TodaysPool == null)
        {
            Debug.LogError($"[{GetType()}] Attempting To Obtain a bird with no daily Pool", this); 
            return null;
        }
            return m_TodaysPool.GetRandomBirdRollable();
    }

    public List<BirdRarity> GetValidRarities()
    {
        // These checks assume m_TodaysPool already exists and only test whether it has been
        // initialized.
        if(!m_TodaysPool.IsInitialized())
        {
            Debug.LogError($"[{GetType()}] Attempting To Obtain a bird rarity with no daily Pool", this); 
            return null;
        }
        return m_TodaysPool.GetValidRarities();
    }
    
    public List<BirdBehaviorType> GetValidBehaviours()
    {
        if(!m_TodaysPool.IsInitialized())
        {
            Debug.LogError($"[{GetType()}] Attempting To Obtain a bird rarity with no daily Pool", this); 
            return null;
        }

        return m_TodaysPool.GetValidBehaviours();
    }

    /// <summary>
    /// Lists birds whose count is not zero. It falls back to the game pool only when today's pool
    /// is null and useGameAsFallback is set; otherwise an empty list is returned.
    /// </summary>
    public List<BirdDefinition> GetTodaysBirds(bool useGameAsFallback = false)
    {
        List<BirdDefinition> le_toReturn = new List<BirdDefinition>();
        if (m_TodaysPool != null)
        {
            foreach (var item in m_TodaysPool.Birds)
            {
                if(item.Value != 0)
                {
                    le_toReturn.Add(item.Key);
                }
            }
        }
        else
        {
            if (useGameAsFallback)
            {
                Debug.Log($"[{GetType()}] Bird pool for today is currently empty, using the game list",this);
                foreach (var item in m_GamePool.Birds)
                {
                    if(item.Value != 0)
                    {
                        le_toReturn.Add(item.Key);
                    }
                }   
            }
        }
        return le_toReturn;
    }
    
    public async Task<List<BirdDefinition>> GetDiscoveredBirds()
    {
        List<string> discoveredBirds = await SaveManager.Instance.GetDiscoveredBirdIDs();

        var le_toReturn = new List<BirdDefinition>();
        // An empty ID list returns an empty result. Otherwise each ID is resolved through the game
        // pool, in the order SaveManager returned them.
        if (discoveredBirds.Count == 0)
        {
            return le_toReturn;
        }
        else
        {
            foreach (var item in discoveredBirds)
            {
                NetworkString<_64> le_key = item;
                le_toReturn.Add(GetBirdDefByID(le_key));
            }

            return le_toReturn;
        }
    }
    
    private void OnApplicationQuit()
    {
        // Clears the game pool's probabilities again on quit, mirroring Start.
        m_GamePool.ClearProbabilities();
    }

    #region Deprecated

    [Space]
    [Header("Runtime Data")]
    [SerializeField] private int m_InitialBirds = 5;
    /// <summary>
    /// MaxBirds and birdsExpire are public, so other scripts can read them; m_InitialBirds is
    /// private and can be set only through the Inspector.
    /// </summary>
    [SerializeField] public int MaxBirds = 10;
    
    [Space]
    [Header("Runtime Utilities")]
    [SerializeField] public bool birdsExpire = true;

    #endregion
}

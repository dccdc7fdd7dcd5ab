/*
 * Describes one bird species as an asset: its prefabs, possible behaviours, animation settings,
 * calls and spawn stats. Discovering it records the bird in the player's inventory. The call
 * pickers return indexes into Calls or DistantCalls for the caller to play. TO_DB_Bird flattens
 * the ID, rarity and class to strings for storage.
 */
using AYellowpaper.SerializedCollections;
using UnityEngine;

[CreateAssetMenu(fileName = "BirdDefinition", menuName = "Scriptable Objects/Birds/BirdDefinition")]
public class BirdDefinition : UnlockableItem
{
    public BirdClass birdClass;
    public GameObject[] Variants; // Prefabs of the bird with different models
    public BirdBehaviorType[] possibleBehaviors;
    public AnimatorOverrideController animatorOverrideController;

    [Header("Animation Options")]
    public AnimatorOverrideController targetController;
    public float despawnTime = 10f;


    SerializedDictionary<BirdBehaviorType, AnimationClip> specialAnimationOverrides = new SerializedDictionary<BirdBehaviorType, AnimationClip>();
    [SerializeField]
    [Tooltip("For birds using the old animations, this slows them down to make them look ok. For new birds 1 is ok")]
    [Range(0f, 1f)]
    public float animationSpeedOverride = .45f;

    public FloatRange calltime;
    public AudioClip[] Calls;
    public AudioClip[] DistantCalls;
    public AudioClip IntroCall;
    [SerializeField]
    private float minDistanceAudioRange = 25; // At what distance does the Distant call become valid

    public float Tolerance;
    public float DecayOverTime;
    public FloatRange sizeRange;
    public FloatRange speedRange;
    public BirdRarity rarity;
    
    
    public FloatRange closeDistanceCallRange;
    public FloatRange longDistanceCallRange;

    public string SpeciesName => DisplayName;
    public override void Discover(PlayerInventory inventory)
    {
        inventory.SpotBird(this);
    }

    /// <summary>
    /// Returns an index into Calls, or -1 when Calls is empty. Random.Range with int bounds
    /// excludes the upper bound, so with 3 calls it yields 0, 1 or 2.
    /// </summary>
    public int GetRandomCall()
    {
        if (Calls.Length == 0)
        {
            return -1;
        }
        else if (Calls.Length == 1)
        {
            return 0;
        }
        return Random.Range(0, Calls.Length);
    }

    /// <summary>
    /// Returns an index into DistantCalls when isDistantcall comes back true, and into Calls
    /// otherwise; it returns -1 only when both arrays are empty. Example: with 2 close and 3
    /// distant calls and the bird 30 units away against a threshold of 25, it returns 0 to 2 from
    /// DistantCalls.
    /// </summary>
    public int GetRandomCallBasedOnDistance(Transform birdPosition, Transform playerPosition, out bool isDistantcall)
    {
        if (Calls.Length == 0 && DistantCalls.Length == 0)
        {
            isDistantcall = false;
            return -1;
        }
        float distance = Vector3.Distance(birdPosition.position, playerPosition.position);
        // Strictly greater, so a bird exactly at the threshold still uses close calls. A bird with
        // calls of one kind only uses those at any distance.
        isDistantcall = Calls.Length == 0 || (DistantCalls.Length > 0 && distance > minDistanceAudioRange);
        return Random.Range(0, isDistantcall ? DistantCalls.Length : Calls.Length);
    }

    public string GetClass()
    {
        return birdClass switch
        {
            BirdClass.perchHopper => "Perch Hopper",
            BirdClass.midBoi => "Perch Hopper",
            BirdClass.bigBoy => "Perch Hopper",
            _ => "",
        };
    }

    /// <summary>
    /// The rarity and class strings are the enum names, so renaming an enum member changes what
    /// gets stored.
    /// </summary>
    public DB_Bird TO_DB_Bird()
    {
        return new DB_Bird()
        {
            ID_Bird = itemID,
            Bird_Rarity = rarity.ToString(),
            Bird_Class =  birdClass.ToString(),
        };
    }
}

// The birds: definitions of each rarity with their placeholder model, animations and calls; the GameplayBird prefab; the
// spline groups each behaviour flies, despawn points; the game's spawn table, the default and a store field guide; the
// bird managers. BirdWatch is the renderer's and speakers' stand-in for one bird.
using System;
using System.Collections.Generic;
using AYellowpaper.SerializedCollections;
using Fusion;
using TMPro;
using UnityEngine;
using static Editor;

public partial class MainScene
{
    public List<BirdDefinition> Birds = new List<BirdDefinition>();
    public SpawnTable GamePool;
    public FieldGuide DefaultGuide, NaturalistGuide;
    public BirdManager BirdManager;
    public BirdSpawnManager BirdSpawner;
    public GameObject BirdPrefab;
    public List<SplineGroup> BirdGroups;
    public List<DespawnPoint> DespawnPoints = new List<DespawnPoint>();

    // Every bird of the game, made anew on each call (the gym scene uses them too).
    public static List<BirdDefinition> BirdAssets()
    {
        var controller = BirdController();
        return new List<BirdDefinition>
        {
            Bird("bird_robin", "Robin", BirdRarity.common, BirdClass.perchHopper, 0.9f, 1.1f, 2, BirdBehaviorType.Branch_Perch, BirdBehaviorType.Branch_Sing),
            Bird("bird_sparrow", "Sparrow", BirdRarity.common, BirdClass.perchHopper, 0.8f, 1f, 1, BirdBehaviorType.Ground_Idle),
            Bird("bird_pigeon", "Pigeon", BirdRarity.common, BirdClass.midBoi, 1f, 1.2f, 2, BirdBehaviorType.Ground_PeckHop, BirdBehaviorType.Soaring_Idle),
            Bird("bird_jay", "Blue Jay", BirdRarity.uncommon, BirdClass.perchHopper, 1f, 1.2f, 2, BirdBehaviorType.Branch_Peck),
            Bird("bird_mallard", "Mallard", BirdRarity.uncommon, BirdClass.midBoi, 1.2f, 1.4f, 1, BirdBehaviorType.Water_Swim),
            Bird("bird_owl", "Barn Owl", BirdRarity.rare, BirdClass.midBoi, 1.3f, 1.6f, 1, BirdBehaviorType.Branch_Perch),
            Bird("bird_kingfisher", "Kingfisher", BirdRarity.rare, BirdClass.perchHopper, 0.8f, 0.9f, 2, BirdBehaviorType.Branch_Perch, BirdBehaviorType.Water_Dive),
            Bird("bird_eagle", "Golden Eagle", BirdRarity.superrare, BirdClass.bigBoy, 1.8f, 2.2f, 1, BirdBehaviorType.Soaring_Idle),
            Bird("bird_quetzal", "Quetzal", BirdRarity.ultrarare, BirdClass.perchHopper, 1f, 1.1f, 3, BirdBehaviorType.Branch_Sing),
        }.ConvertAll(b => Finish(b, controller));
    }

    static BirdDefinition Bird(string id, string name, BirdRarity rarity, BirdClass birdClass, float minSize, float maxSize, int calls, params BirdBehaviorType[] behaviours)
    {
        var clips = new AudioClip[calls];
        // 4800 samples at 8000 Hz on one channel, so each call lasts 0.6 s. The intro's 8000
        // samples last 1 s.
        for (int i = 0; i < calls; i++) clips[i] = AudioClip.Create($"{name} call {i + 1}", 4800, 1, 8000, false);
        return Asset<BirdDefinition>(name, ("itemID", id), ("DisplayName", name), ("rarity", rarity), ("birdClass", birdClass),
            ("possibleBehaviors", behaviours), ("unlockableItemClass", UnlockableItemClass.Bird),
            ("sizeRange", new FloatRange { min = minSize, max = maxSize }), ("speedRange", new FloatRange { min = 1f, max = 1f }),
            ("calltime", new FloatRange { min = 2.5f, max = 4.5f }), ("despawnTime", 10f), ("Calls", clips), ("DistantCalls", new AudioClip[0]),
            ("IntroCall", AudioClip.Create($"{name} intro", 8000, 1, 8000, false)),
            ("SpriteVisual", Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f))));
    }

    // The placeholder model: an Animator playing the bird's override of the shared controller, and a head.
    static BirdDefinition Finish(BirdDefinition bird, RuntimeAnimatorController controller)
    {
        var overrides = new AnimatorOverrideController(controller) { name = bird.DisplayName + " Animations" };
        bird.animatorOverrideController = overrides;
        // The same override goes into both fields.
        bird.targetController = overrides;
        var model = Prefab(bird.DisplayName + " Model");
        model.AddComponent<Animator>().runtimeAnimatorController = overrides;
        // The head sits 0.8 up and 0.1 forward of the model's origin.
        Obj("Head", model.transform).AddComponent<HeadMarker>().transform.localPosition = new Vector3(0, 0.8f, 0.1f);
        bird.Variants = new[] { model };
        return bird;
    }

    // One placeholder clip a behaviour, named after it; landings, take-offs, dives and droppings play once.
    static RuntimeAnimatorController BirdController()
    {
        var clips = new List<AnimationClip>();
        foreach (BirdBehaviorType type in Enum.GetValues(typeof(BirdBehaviorType)))
        {
            string n = type.ToString();
            // Matched by substring, so any behaviour whose name holds Land, TakeOff, Poop or Dive
            // plays once, such as Water_Dive.
            clips.Add(new AnimationClip { name = n, length = 1.5f, isLooping = !(n.Contains("Land") || n.Contains("TakeOff") || n.Contains("Poop") || n.Contains("Dive")) });
        }
        return new RuntimeAnimatorController(clips.ToArray()) { name = "Bird Controller" };
    }

    public static GameObject GameplayBirdPrefab()
    {
        var prefab = Prefab("GameplayBird");
        prefab.AddComponent<NetworkObject>();
        var bird = prefab.AddComponent<GameplayBird>();
        var follower = prefab.AddComponent<SplineFollower>();
        // The follower moves at speed 3 on the prefab.
        Set(follower, "speed", 3f);
        prefab.AddComponent<BoxCollider>();
        var voice = prefab.AddComponent<AudioSource>();
        // Calls play only when started, and fully in 3D (spatial blend 1).
        voice.playOnAwake = false;
        voice.spatialBlend = 1f;
        Set(bird, "m_Follower", follower);
        // The head is the root itself.
        Set(bird, "headTransform", prefab.transform);
        Set(bird, "centerPoint", Obj("Center", prefab.transform).transform);
        Set(bird, "chestTransform", Obj("Chest", prefab.transform).transform);
        Set(bird, "scoreText", Add<TextMeshProUGUI>("ScoreText", prefab.transform));
        return prefab;
    }

    // A spline group a behaviour: fly in, stop, hop, stop with the behaviour or a variation of it.
    public static List<SplineGroup> SplineGroups(Transform parent)
    {
        // Each group lists its name, behaviour, variation, then the start, mid, landing and hop
        // points.
        return new List<SplineGroup>
        {
            Group(parent, "OakBranch", BirdBehaviorType.Branch_Perch, BirdBehaviorType.Branch_Preen, new Vector3(-8, 6, 14), new Vector3(-5, 4, 10), new Vector3(-3, 2.5f, 8), new Vector3(-2, 2.5f, 8)),
            Group(parent, "PineBranch", BirdBehaviorType.Branch_Perch, BirdBehaviorType.Branch_Shook, new Vector3(9, 7, 16), new Vector3(6, 4, 11), new Vector3(3, 3, 9), new Vector3(3.8f, 3.2f, 9)),
            Group(parent, "SongPost", BirdBehaviorType.Branch_Sing, BirdBehaviorType.Branch_Preen, new Vector3(-4, 8, 18), new Vector3(-2, 5, 13), new Vector3(-1, 3.5f, 11), new Vector3(-0.4f, 3.5f, 11)),
            Group(parent, "DeadTree", BirdBehaviorType.Branch_Peck, BirdBehaviorType.Branch_Shy, new Vector3(10, 5, 6), new Vector3(7, 3.5f, 6), new Vector3(5, 2, 5), new Vector3(5, 2.6f, 5.2f)),
            Group(parent, "Lawn", BirdBehaviorType.Ground_Idle, BirdBehaviorType.Ground_Peck, new Vector3(-6, 4, 3), new Vector3(-3, 1.5f, 4), new Vector3(-1, 0, 5), new Vector3(0, 0, 5.5f)),
            Group(parent, "Path", BirdBehaviorType.Ground_PeckHop, BirdBehaviorType.Ground_Preen, new Vector3(6, 4, 2), new Vector3(3, 1.5f, 4), new Vector3(1.5f, 0, 6), new Vector3(2.2f, 0, 6.5f)),
            Group(parent, "Sky", BirdBehaviorType.Soaring_Idle, BirdBehaviorType.Other, new Vector3(-12, 10, 20), new Vector3(-4, 9, 16), new Vector3(4, 9, 16), new Vector3(12, 10, 20)),
            Group(parent, "Pond", BirdBehaviorType.Water_Swim, BirdBehaviorType.Water_Dive, new Vector3(8, 5, 18), new Vector3(5, 2, 14), new Vector3(3, 0, 12), new Vector3(1.5f, 0, 12.5f)),
            Group(parent, "Stream", BirdBehaviorType.Water_Dive, BirdBehaviorType.Water_Swim, new Vector3(-9, 5, 12), new Vector3(-6, 2.5f, 12), new Vector3(-4, 0.3f, 13), new Vector3(-4.5f, 0.3f, 14)),
        };
    }

    // Points: the start, two points of the flight in, the hop's end. Other as the variation leaves the stops plain.
    static SplineGroup Group(Transform parent, string name, BirdBehaviorType behaviour, BirdBehaviorType variation, Vector3 start, Vector3 mid, Vector3 landing, Vector3 hop)
    {
        var group = Add<SplineGroup>(name, parent);
        Set(group.gameObject.AddComponent<BirdBehavior>(), "behaviorType", behaviour);
        // Steps run FlyIn, Settle, Hop, Rest. Each stop sits on the last point of the path before
        // it.
        var steps = new List<MovementStep> { Path(group.transform, "FlyIn", start, mid, landing), Stop(group.transform, "Settle", landing) };
        steps.Add(Path(group.transform, "Hop", landing, hop));
        var last = Stop(group.transform, "Rest", hop);
        if (variation != BirdBehaviorType.Other)
        {
            var options = (SerializedDictionary<BirdBehaviorType, int>)Get(last.gameObject.AddComponent<BirdAnimationStep>(), "PossibleBehaviours");
            // Weights 2 and 1: the main behaviour against its variation.
            options[behaviour] = 2;
            options[variation] = 1;
        }
        steps.Add(last);
        group.MovementSteps = steps.ToArray();
        return group;
    }

    static Spline Path(Transform group, string name, params Vector3[] points)
    {
        var spline = Add<Spline>(name, group);
        spline.transform.position = points[0];
        spline.points = new Transform[points.Length];
        for (int i = 0; i < points.Length; i++)
        {
            spline.points[i] = Obj("Point" + i, spline.transform).transform;
            spline.points[i].position = points[i];
            // The tangent runs from the previous point to the next, and an end uses itself in
            // place of the missing neighbour. So Point0 of FlyIn faces mid minus start.
            spline.points[i].forward = points[Math.Min(i + 1, points.Length - 1)] - points[Math.Max(i - 1, 0)];
        }
        return spline;
    }

    static SplineStop Stop(Transform group, string name, Vector3 at)
    {
        var stop = Add<SplineStop>(name, group);
        stop.transform.position = at;
        return stop;
    }

    DespawnPoint Exit(Transform parent, string name, Vector3 away)
    {
        var point = Add<DespawnPoint>(name, parent);
        var group = Add<SplineGroup>("ExitPath", point.transform);
        // The path starts 10 lower and 10 nearer in z than the exit. DespawnNorth at (-15, 12, 30)
        // starts at (-15, 2, 20).
        group.MovementSteps = new MovementStep[] { Path(group.transform, "FlyOut", away - new Vector3(0, 10, 10), away) };
        point.ReferenceGroup = group;
        DespawnPoints.Add(point);
        return point;
    }

    static FieldGuide Guide(string id, string name, IEnumerable<BirdDefinition> birds, params (string bird, int weight)[] extra)
    {
        // Ultrarare weighs 0 unless an extra entry gives it a weight.
        var weights = new Dictionary<BirdRarity, int> { [BirdRarity.common] = 10, [BirdRarity.uncommon] = 6, [BirdRarity.rare] = 3, [BirdRarity.superrare] = 1, [BirdRarity.ultrarare] = 0 };
        var guide = Asset<FieldGuide>(name, ("itemID", id), ("DisplayName", name), ("unlockableItemClass", UnlockableItemClass.FieldGuide));
        foreach (var b in birds) guide.BirdsInGuide.Options[b] = weights[b.rarity];
        // Extras match by itemID and override the rarity weight, and an id of no bird changes
        // nothing. In the naturalist's guide the owl goes from 3 to 6 and the quetzal from 0 to 2.
        foreach (var (bird, weight) in extra) foreach (var b in birds) if (b.itemID == bird) guide.BirdsInGuide.Options[b] = weight;
        return guide;
    }

    void BuildBirds()
    {
        foreach (var b in BirdAssets())
        {
            Birds.Add(b);
            Items.Add(b);
        }
        BirdPrefab = GameplayBirdPrefab();
        // Added to the prefab, so every spawned bird gets its own watcher.
        BirdPrefab.AddComponent<BirdWatch>();

        var options = new SerializedDictionary<BirdDefinition, int>();
        // Every bird weighs 1 in the game pool.
        foreach (var b in Birds) options[b] = 1;
        GamePool = Asset<SpawnTable>("Game Pool");
        GamePool.birds.Options = options;
        // Without the quetzal: the pool asks for an ultrarare bird that only the naturalist's guide shows.
        DefaultGuide = Guide("guide_default", "Field Guide", Birds);
        NaturalistGuide = Guide("guide_naturalist", "Naturalist's Field Guide", Birds, ("bird_owl", 6), ("bird_quetzal", 2));
        NaturalistGuide.isStoreItem = true;
        NaturalistGuide.SoftCurrencyPrice = 50;
        NaturalistGuide.DefaultDescription = "Rare birds and where to find them.";
        Items.Add(DefaultGuide);
        Items.Add(NaturalistGuide);

        var world = Obj("Birds");
        BirdGroups = SplineGroups(world.transform);
        Exit(world.transform, "DespawnNorth", new Vector3(-15, 12, 30));
        Exit(world.transform, "DespawnEast", new Vector3(25, 12, 15));

        BirdManager = Add<BirdManager>("BirdManager", Managers.transform);
        BirdManager.m_GamePool = GamePool;
        BirdManager.m_SpawnInterval = new FloatRange { min = 3, max = 5 };
        BirdManager.MaxBirds = 5;
        // Each update lists today's birds with their rarity and their weight from m_TodaysPool.
        BirdManager.OnDailyPoolUpdated.AddListener(() => ConsoleInput.Output("[pool] Today's birds: " + string.Join(", ", BirdManager.GetTodaysBirds().ConvertAll(b => $"{b.DisplayName} ({b.rarity}, weight {BirdManager.m_TodaysPool.Birds[b]})"))));
        Set(BirdManager, "m_GameplayBirdPrefab", BirdPrefab.GetComponent<GameplayBird>());
        Set(BirdManager, "defaultFieldGuide", DefaultGuide);
        Set(BirdManager, "totalDailyBirds", 5);
        // One uncommon, one rare, zero or one superrare and one ultrarare, set alongside
        // totalDailyBirds of 5.
        Set(BirdManager, "dailyBirdsTarget", new List<BirdRandomTarget>
        {
            new BirdRandomTarget { targetRarity = BirdRarity.uncommon, intRange = new IntRange(1, 1) },
            new BirdRandomTarget { targetRarity = BirdRarity.rare, intRange = new IntRange(1, 1) },
            new BirdRandomTarget { targetRarity = BirdRarity.superrare, intRange = new IntRange(0, 1) },
            new BirdRandomTarget { targetRarity = BirdRarity.ultrarare, intRange = new IntRange(1, 1) },
        });
        BirdSpawner = Add<BirdSpawnManager>("BirdSpawnManager", Managers.transform);
    }
}

// The renderer's and speakers' stand-in for one bird: a line when it appears, changes behaviour, calls, flies, stops,
// heads for a despawn point, and leaves. Birds are numbered as they appear.
public class BirdWatch : MonoBehaviour
{
    /// <summary>
    /// Shared by all birds and never reset here, so numbers keep rising across spawns.
    /// </summary>
    static int seen;
    /// <summary>
    /// Copied when the watcher is made, so a later change of ConsoleInput.Output does not reach it.
    /// </summary>
    readonly Action<string> output = ConsoleInput.Output;
    GameplayBird bird;
    SplineFollower follower;
    AudioSource voice;
    SplineGroup group;
    string who;
    public string Who => who;
    int seq = -1;
    bool calling, flying;
    Vector3 last;
    float stillSince;

    void Awake()
    {
        bird = GetComponent<GameplayBird>();
        follower = GetComponent<SplineFollower>();
        voice = GetComponent<AudioSource>();
    }

    static string At(Vector3 p) => $"({p.x:0.#}, {p.y:0.#}, {p.z:0.#})";

    void LateUpdate()
    {
        // Nothing is said until the bird has a definition and a nonzero target scale. The name is
        // then set once.
        if (bird.BirdDefinition == null || bird.TargetScale == 0) return;
        if (who == null)
        {
            who = $"{bird.BirdDefinition.DisplayName} #{++seen}";
            last = transform.position;
            // The size shown is the collider's height.
            output($"[bird] {who} ({bird.BirdDefinition.rarity}) appears at {At(last)}, size {GetComponent<BoxCollider>().size.y:0.00}");
        }
        if (follower.splineGroup != group)
        {
            group = follower.splineGroup;
            // Only a group under a DespawnPoint, the exit path built by Exit, counts as leaving.
            var exit = group != null ? group.GetComponentInParent<DespawnPoint>() : null;
            if (exit != null) output($"[bird] {who} flies off towards {exit.name}");
        }
        // A new AnimSeq is announced even when the behaviour is the same.
        if (bird.AnimSeq != seq)
        {
            seq = bird.AnimSeq;
            output($"[bird] {who} on {group?.name}: {bird.CurrentBirdBehaviorType}");
        }
        bool now = voice.isPlaying;
        // Only the start of a call is announced, not every frame it plays.
        if (now && !calling) output($"[bird] {who} calls");
        calling = now;
        if (transform.position != last)
        {
            if (!flying) output($"[bird] {who} flies from {At(last)}");
            flying = true;
            // stillSince records the last move, so a stop needs 0.3 s of scaled time without one.
            stillSince = Time.time;
            last = transform.position;
        }
        else if (flying && Time.time - stillSince > 0.3f)
        {
            flying = false;
            output($"[bird] {who} stops at {At(last)}");
        }
    }

    void OnDestroy()
    {
        // No leaving line while the application quits.
        if (who != null && !Engine.QuitRequested) output($"[bird] {who} has left");
    }
}

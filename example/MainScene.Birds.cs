// The birds: definitions of each rarity, the game's spawn table, the default field guide, the bird managers.
using System.Collections.Generic;
using AYellowpaper.SerializedCollections;
using UnityEngine;
using static Editor;

public partial class MainScene
{
    public List<BirdDefinition> Birds = new List<BirdDefinition>();
    public SpawnTable GamePool;
    public FieldGuide DefaultGuide;
    public BirdManager BirdManager;

    BirdDefinition Bird(string id, string name, BirdRarity rarity, BirdClass birdClass, params BirdBehaviorType[] behaviours)
    {
        var bird = Asset<BirdDefinition>(name, ("itemID", id), ("DisplayName", name), ("rarity", rarity), ("birdClass", birdClass),
            ("possibleBehaviors", behaviours), ("unlockableItemClass", UnlockableItemClass.Bird),
            ("sizeRange", new FloatRange { min = 0.9f, max = 1.1f }), ("speedRange", new FloatRange { min = 1f, max = 1f }),
            ("calltime", new FloatRange { min = 3f, max = 6f }));
        Birds.Add(bird);
        Items.Add(bird);
        return bird;
    }

    void BuildBirds()
    {
        Bird("bird_robin", "Robin", BirdRarity.common, default, BirdBehaviorType.Branch_Perch, BirdBehaviorType.Branch_Sing);
        Bird("bird_sparrow", "Sparrow", BirdRarity.common, default, BirdBehaviorType.Ground_Idle);
        Bird("bird_jay", "Blue Jay", BirdRarity.uncommon, default, BirdBehaviorType.Branch_Peck);
        Bird("bird_owl", "Barn Owl", BirdRarity.rare, default, BirdBehaviorType.Branch_Perch);

        var options = new SerializedDictionary<BirdDefinition, int>();
        foreach (var b in Birds) options[b] = 1;
        GamePool = Asset<SpawnTable>("Game Pool");
        GamePool.birds.Options = options;
        DefaultGuide = Asset<FieldGuide>("Default Field Guide", ("itemID", "guide_default"), ("DisplayName", "Field Guide"), ("unlockableItemClass", UnlockableItemClass.FieldGuide));
        foreach (var b in Birds) DefaultGuide.BirdsInGuide.Options[b] = 10;

        BirdManager = Add<BirdManager>("BirdManager", Managers.transform);
        BirdManager.m_GamePool = GamePool;
        BirdManager.m_SpawnInterval = new FloatRange { min = 4, max = 8 };
        Set(BirdManager, "defaultFieldGuide", DefaultGuide);
        Set(BirdManager, "totalDailyBirds", 4);
        Set(BirdManager, "dailyBirdsTarget", new List<BirdRandomTarget> { new BirdRandomTarget { targetRarity = BirdRarity.uncommon, intRange = new IntRange(1, 1) } });
        Add<BirdSpawnManager>("BirdSpawnManager", Managers.transform);
    }
}

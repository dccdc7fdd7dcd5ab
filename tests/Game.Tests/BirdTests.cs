/*
 * Tests that drive the game through a TestGame host to check birds: the daily pool that is rolled
 * and kept in Game.db, pool weights set by owned field guides, drawing by rarity, spawning onto
 * free spline groups, flight, calls and despawn. Helpers either start play past the tutorial or
 * load until the "[pool]" log line; passing an earlier game's DataFolder makes a new game open the
 * same stored database. The tests observe the game through its log lines (Saw, Until, Lines read
 * under lock), FindObjectsByType, and private fields read through Editor.Get or reflection.
 * RolledYesterday backdates the stored rows between loads so that the next load rolls a new pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AYellowpaper.SerializedCollections;
using UnityEngine;
using Xunit;

public class BirdTests
{
    static TestGame Playing()
    {
        var game = new TestGame().Started();
        game.Do("press SkipTutorial");
        return game;
    }

    /// <summary>
    /// A null folder lets TestGame pick its own data folder; passing game.DataFolder shares that
    /// game's database.
    /// </summary>
    static TestGame Loaded(string folder = null)
    {
        var game = new TestGame(dataFolder: folder);
        game.WaitFor("[pool]");
        return game;
    }

    /// <summary>
    /// Only birds with TargetScale above 0 count as flying.
    /// </summary>
    static GameplayBird[] Flying() => UnityEngine.Object.FindObjectsByType<GameplayBird>(FindObjectsSortMode.None).Where(b => b.TargetScale > 0).ToArray();

    /// <summary>
    /// Uses the same format the provider writes into DateRolled, so it can be compared with stored
    /// rows as a string.
    /// </summary>
    static string Today => DateTime.Now.ToString(BirdseedDBDataProvider.shortDateFormat);

    /// <summary>
    /// Sets the global persistentDataPath before opening Game.db so that the folder's database is
    /// the one read, then blocks on the async read.
    /// </summary>
    static List<DB_BirdPool> PoolRows(string folder)
    {
        Application.persistentDataPath = folder;
        return Task.Run(() => new DatabaseConnection("Game.db").GetAllAsync<DB_BirdPool>()).Result;
    }

    /// <summary>
    /// Sets every stored row's DateRolled one day back, so a game loaded afterwards from this
    /// folder rolls a new pool.
    /// </summary>
    static void RolledYesterday(string folder)
    {
        Application.persistentDataPath = folder;
        Task.Run(async () =>
        {
            var db = new DatabaseConnection("Game.db");
            foreach (var row in await db.GetAllAsync<DB_BirdPool>())
            {
                row.DateRolled = DateTime.Now.AddDays(-1).ToString(BirdseedDBDataProvider.shortDateFormat);
                await db.UpdateAsync(row);
            }
        }).Wait();
    }

    /// <summary>
    /// Builds itemID:weight pairs sorted as strings, so two pools compare equal whatever their
    /// dictionary order.
    /// </summary>
    static string Pool(TestGame game) => string.Join(",", game.Main.BirdManager.m_TodaysPool.Birds.Select(b => $"{b.Key.itemID}:{b.Value}").OrderBy(s => s));

    static void NoBirdFaults(params TestGame[] games)
    {
        // Stack-trace lines begin with three spaces and "at "; any such line that mentions Bird or
        // Spline fails the test.
        foreach (var g in games) lock (g.Lines) Assert.DoesNotContain(g.Lines, l => l.StartsWith("   at ") && (l.Contains("Bird") || l.Contains("Spline")));
    }

    static string Who(GameplayBird bird) => bird.GetComponent<BirdWatch>().Who;

    [Fact]
    public void TheDailyPoolIsRolledOnceADayAndReloadedThatDay()
    {
        var game = Loaded();
        Assert.True(game.Saw("Making a new daily pool"));
        string today = Pool(game);
        // The stored rows are polled with Until, as the database write can finish after the
        // in-memory pool exists; they must give the same sorted id:weight string.
        Assert.True(game.Until(() => today == string.Join(",", PoolRows(game.DataFolder).Select(r => $"{r.FK_ID_BirdID}:{r.Bird_SpawnProb}").OrderBy(s => s))));
        Assert.All(PoolRows(game.DataFolder), r => Assert.Equal(Today, r.DateRolled));

        // A second load on the same day reads the stored pool and rolls nothing.
        var again = Loaded(game.DataFolder);
        Assert.True(again.Saw("Loading bird pool from DB"));
        Assert.False(again.Saw("Making a new daily pool"));
        Assert.Equal(today, Pool(again));

        RolledYesterday(game.DataFolder);
        var later = Loaded(game.DataFolder);
        Assert.True(later.Saw("Making a new daily pool"));
        // After the backdating, the third load rewrites every row with today's date.
        Assert.True(later.Until(() => PoolRows(game.DataFolder).All(r => r.DateRolled == Today)));
        NoBirdFaults(game, again, later);
    }

    [Fact]
    public void OwnedFieldGuidesSetThePoolWeightsAtLoadAndUnlockingOneChangesThem()
    {
        var game = Loaded();
        var pool = game.Main.GamePool;
        BirdDefinition Def(TestGame g, string id) => g.Main.Birds.Find(b => b.itemID == id);
        // At load the weights come from the guides the new player owns: quetzal 0 and owl 3.
        Assert.Equal(0, pool.Birds[Def(game, "bird_quetzal")]);
        Assert.Equal(3, pool.Birds[Def(game, "bird_owl")]);
        // The day asks for an ultrarare bird that no guide of the player's shows: the pool is filled with commons.
        Assert.True(game.Saw("The pool has no birds of rarity ultrarare"));

        // Unlocking the guide changes the live weights at once, quetzal to 2 and owl to 6; the
        // save keeps the ownership, so the later load still weights the quetzal at 2 and can draw
        // it.
        game.Main.NaturalistGuide.Unlock(PlayerDataManager.Instance.GetLocalPlayer());
        SaveManager.Instance.SaveInventoryData();
        Assert.Equal(2, pool.Birds[Def(game, "bird_quetzal")]);
        Assert.Equal(6, pool.Birds[Def(game, "bird_owl")]);
        Assert.True(game.Until(() => JournalTests.Owned(game, game.Main.NaturalistGuide.itemID)));

        RolledYesterday(game.DataFolder);
        var later = Loaded(game.DataFolder);
        Assert.Equal(2, later.Main.GamePool.Birds[Def(later, "bird_quetzal")]);
        Assert.Contains(Def(later, "bird_quetzal"), later.Main.BirdManager.GetTodaysBirds());
        Assert.False(later.Saw("no birds of rarity ultrarare"));
    }

    [Fact]
    public void BirdsOfTodaysPoolSpawnOnFreeGroupsUpToMaxBirds()
    {
        var game = Playing();
        // Capping the number of birds at 2 lets the test check that the limit is never exceeded.
        game.Main.BirdManager.MaxBirds = 2;
        Assert.True(game.Until(() => Flying().Length >= 2, 20));
        var today = game.Main.BirdManager.GetTodaysBirds();
        Assert.Equal(Flying().Length, Flying().Select(b => b.TargetScale).Distinct().Count());
        foreach (var bird in Flying())
        {
            Assert.Contains(bird.BirdDefinition, today);
            Assert.Equal(bird.BirdDefinition.itemID, bird.BirdID.ToString());
            Assert.Equal("Bird " + bird.BirdDefinition.DisplayName, bird.name);
            Assert.InRange(bird.TargetScale, bird.BirdDefinition.sizeRange.min, bird.BirdDefinition.sizeRange.max);
            var size = Vector3.one * bird.TargetScale;
            // The scale sets both the mesh's local scale and the collider's size; for example,
            // TargetScale 1.2 gives (1.2, 1.2, 1.2) for each.
            Assert.Equal((size, size), (((GameObject)Editor.Get(bird, "birdMeshRef")).transform.localScale, bird.GetComponent<BoxCollider>().size));
            Assert.NotNull(bird.GetComponentInChildren<HeadMarker>());
        }
        float end = Time.realtimeSinceStartup + 16;
        int most = 0;
        // This steps frames for 16 real seconds and keeps the highest count of all GameplayBird
        // objects, leaving birds included; the count must reach 2 but never pass it.
        for (; Time.realtimeSinceStartup < end; game.Host.Frame()) most = Math.Max(most, UnityEngine.Object.FindObjectsByType<GameplayBird>(FindObjectsSortMode.None).Length);
        Assert.Equal(2, most);
        // A leaving bird has given its behaviour back; the birds still on theirs hold one each.
        var staying = Flying().Where(b => (bool)Editor.Get(b, "mIsBirdActive")).ToArray();
        Assert.Equal(staying.Length, staying.Select(b => b.TargetBehaviour).Distinct().Count());
        NoBirdFaults(game);
    }

    [Fact]
    public void ABirdFliesItsGroupWithTheGroupsBehaviourAsItsAnimation()
    {
        var game = Playing();
        Assert.True(game.Until(() => Flying().Length >= 1, 20));
        var bird = Flying()[0];
        bird.TrackLifespan = false; // the sky's route outlasts a bird's lifespan
        var group = bird.GetComponent<SplineFollower>().splineGroup;
        Assert.Same(bird.TargetBehaviour.GetBehaviorSpline(), group);
        Assert.Equal(bird.TargetBehaviour.GetBirdBehaviorType(), bird.CurrentBirdBehaviorType);
        Assert.True(bird.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName(bird.CurrentBirdBehaviorType.ToString()));
        // End(step) is the last point of that movement step's spline; reaching End(0) and then
        // End(2) shows that the bird follows the group's steps in order.
        Vector3 End(int step) => ((Spline)group.MovementSteps[step]).points.Last().position;
        Assert.True(game.Until(() => bird.transform.position == End(0), 10));
        Assert.True(game.Until(() => bird.transform.position == End(2), 10));
        Assert.True(game.Saw($"[bird] {Who(bird)} stops at"));
    }

    [Fact]
    public void ABirdMakesItsIntroCallThenCallsAtItsCallTimes()
    {
        var game = Playing();
        Assert.True(game.Until(() => Flying().Length >= 1, 20));
        var bird = Flying()[0];
        Assert.True(bird.GetComponent<AudioSource>().isPlaying);
        string calls = $"[bird] {Who(bird)} calls";
        int Calls() { lock (game.Lines) return game.Lines.Count(l => l == calls); }
        // Three or more lines are needed: the intro call logs the same line, as the last test
        // shows, so this means at least two calls after the intro.
        Assert.True(game.Until(() => Calls() >= 3, 10));
    }

    [Fact]
    public void AtTheEndOfItsLifespanABirdFliesOutAndIsDespawnedAndItsBehaviourIsFree()
    {
        var game = Playing();
        Assert.True(game.Until(() => Flying().Length >= 1, 20));
        var bird = Flying()[0];
        var behaviour = bird.TargetBehaviour;
        var id = bird.Object.Id;
        var runner = bird.Runner;
        // freeBehaviours is a private static list, read through reflection; a behaviour held by a
        // live bird must not be in it.
        var free = (List<BirdBehavior>)typeof(BirdBehaviourManager).GetField("freeBehaviours", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        Assert.DoesNotContain(behaviour, free);
        // Once the bird's group sits under a DespawnPoint, the bird is flying out.
        Assert.True(game.Until(() => bird.GetComponent<SplineFollower>().splineGroup.GetComponentInParent<DespawnPoint>() != null, 20));
        // By then its former behaviour is either back in the free list or already taken by another
        // bird.
        Assert.True(free.Contains(behaviour) || Flying().Any(b => b != bird && b.TargetBehaviour == behaviour));
        Assert.True(game.Until(() => bird == null, 15));
        // After despawn, the Unity object compares equal to null and the runner no longer finds
        // its Id.
        Assert.Null(runner.FindObject(id));
        Assert.True(game.Saw("has left"));
        NoBirdFaults(game);
    }

    [Theory]
    [InlineData(1, 1, 0, 0, 5, "common:3,uncommon:1,rare:1")]
    [InlineData(2, 2, 1, 0, 5, "uncommon:2,rare:2,superrare:1")]
    [InlineData(3, 0, 0, 0, 4, "common:2,uncommon:2")]   // only two uncommons: commons fill up
    [InlineData(0, 0, 0, 1, 5, "common:3")]              // the quetzal has weight 0 in the default guide; three commons leave the pool short
    public void BirdsAreDrawnByRarityWithoutRepeatsAndCommonsFillUp(int uncommon, int rare, int superrare, int ultrarare, int total, string expected)
    {
        var game = Loaded();
        var pool = game.Main.GamePool;
        // Commons are never asked for; they only fill what the asked rarities leave of total. Row
        // one, for example, asks for 1 uncommon and 1 rare out of 5, so 3 commons make up the
        // rest.
        var ask = new SerializedDictionary<BirdRarity, int> { [BirdRarity.uncommon] = uncommon, [BirdRarity.rare] = rare, [BirdRarity.superrare] = superrare, [BirdRarity.ultrarare] = ultrarare };
        var drawn = pool.GetBirdsOfType(ask, total);
        // Groups are ordered by rarity enum value, so only the rarities that were drawn appear in
        // the string.
        Assert.Equal(expected, string.Join(",", drawn.Keys.GroupBy(b => b.rarity).OrderBy(g => g.Key).Select(g => $"{g.Key}:{g.Count()}")));
        // Each drawn bird keeps the weight it has in the game pool.
        Assert.All(drawn, d => Assert.Equal(pool.Birds[d.Key], d.Value));
    }

    [Fact]
    public void SpawningFallsBackToTheGamePoolAndToAnotherFreeGroup()
    {
        var game = new TestGame().Started();
        game.WaitFor("[pool]");
        var birds = game.Main.BirdManager;
        var owl = game.Main.Birds.Find(b => b.itemID == "bird_owl");
        // Four owl requests without giving any group back: two Branch_Perch groups, then
        // Soaring_Idle, and none of the four repeats.
        var groups = Enumerable.Range(0, 4).Select(_ => birds.GetValidRandomSplineGroup(owl).GetComponent<BirdBehavior>()).ToList();
        Assert.Equal(BirdBehaviorType.Branch_Perch, groups[0].GetBirdBehaviorType());
        Assert.Equal(BirdBehaviorType.Branch_Perch, groups[1].GetBirdBehaviorType());
        Assert.Equal(BirdBehaviorType.Soaring_Idle, groups[2].GetBirdBehaviorType());
        Assert.Equal(4, groups.Distinct().Count());
        // Giving all four back leaves groups free for the spawn below.
        groups.ForEach(BirdBehaviourManager.AddBehaviour);

        // With today's probabilities cleared, the spawn falls back to the whole game pool, so the
        // bird that spawns must have a weight above 0 there.
        birds.m_TodaysPool.ClearProbabilities();
        game.Main.BirdSpawner.TrySpawnFromTable();
        Assert.True(game.Saw("No daily pool, spawning from all the birds"));
        Assert.True(game.Until(() => Flying().Length == 1));
        Assert.True(game.Main.GamePool.Birds[Flying()[0].BirdDefinition] > 0);
    }

    [Fact]
    public void ABirdWithoutBehavioursSoarsAndABirdWithCallsOfOneKindUsesThemAtAnyDistance()
    {
        var game = new TestGame().Started();
        var robin = game.Main.Birds.Find(b => b.itemID == "bird_robin");
        // A bird with no possible behaviours is still given a Soaring_Idle group.
        robin.possibleBehaviors = new BirdBehaviorType[0];
        game.Main.BirdManager.SpawnBird(robin);
        Assert.True(game.Until(() => Flying().Length == 1));
        var bird = Flying()[0];
        Assert.Equal(BirdBehaviorType.Soaring_Idle, bird.TargetBehaviour.GetBirdBehaviorType());

        var far = new GameObject("Far").transform;
        far.position = bird.transform.position + new Vector3(0f, 0f, 100f);
        robin.DistantCalls = robin.Calls;
        robin.Calls = new AudioClip[0];
        // At distance zero with only distant calls, the returned index must still fall inside
        // whichever list the out flag names.
        int call = robin.GetRandomCallBasedOnDistance(bird.transform, bird.transform, out bool distant);
        Assert.NotNull((distant ? robin.DistantCalls : robin.Calls)[call]);
        robin.Calls = robin.DistantCalls;
        robin.DistantCalls = new AudioClip[0];
        // The reverse case, 100 units away with only near calls, must likewise index a real clip.
        call = robin.GetRandomCallBasedOnDistance(bird.transform, far, out distant);
        Assert.NotNull((distant ? robin.DistantCalls : robin.Calls)[call]);
    }

    [Fact]
    public void ABirdWithoutCallsOnlyMakesItsIntroCall()
    {
        var game = new TestGame().Started();
        var sparrow = game.Main.Birds.Find(b => b.itemID == "bird_sparrow");
        sparrow.Calls = new AudioClip[0];
        game.Main.BirdManager.SpawnBird(sparrow);
        Assert.True(game.Until(() => Flying().Length == 1));
        string calls = $"[bird] {Who(Flying()[0])} calls";
        // Running 8 more leaves exactly one calls line, the intro's, since the sparrow has no
        // calls.
        game.Run(8);
        lock (game.Lines) Assert.Single(game.Lines, l => l == calls);
    }
}

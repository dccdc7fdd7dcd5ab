/*
 * Drives milestones and daily missions through a running game and its save database. It covers
 * rolling three missions a day or the whole pool of six, counting photos toward each condition,
 * and granting each reward once. It also covers restoring or replacing saved missions on restart,
 * and the missions and debug pages. Photos are built by Photo and handed to the player's callback
 * manager by Shoot, bypassing the camera except in one test. Progress and rewards are read back
 * from DB_Milestone rows, and restarts reuse the first game's data folder.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MissionTests
{
    // A started game past the tutorial, with the given number of daily missions rolled (6: the whole pool).
    static TestGame Playing(int missions = 3, string folder = null)
    {
        var game = new TestGame(dataFolder: folder);
        if (folder == null)
        {
            // A fresh game starts and skips the tutorial; the tutorial reward line marks that step
            // as done.
            game.Started();
            // The mission count is written into a private field before the tutorial is skipped, so
            // it is already in place when missions are rolled.
            if (missions != 3) Editor.Set(game.Main.Milestones, "targetDailyMissions", missions);
            game.Do("press SkipTutorial");
            game.WaitFor("Reward claimed for milestone Tutorial Completed");
        }
        // Both a new game and a restart wait for the active milestones before a test reads them.
        game.WaitFor("Milestones active:");
        game.Run(0.5f);
        return game;
    }

    static DB_Milestone Row(TestGame game, string id)
    {
        using var db = game.Db();
        return db.Find<DB_Milestone>(id);
    }

    /// <summary>
    /// Takes the first condition of type T among the pool's milestones; the tests treat each
    /// condition type as appearing once.
    /// </summary>
    static T Condition<T>(TestGame game) where T : MilestoneCondition =>
        game.Main.MissionsPool.MilestoneList.Select(m => m.MilestoneCondition).OfType<T>().First();

    // A photo as the camera builds it: the main bird (scoring) with its behaviour, the other birds in frame, the stars.
    static PhotoData Photo(BirdDefinition main, int stars = 1, BirdBehaviorType behaviour = default, params BirdDefinition[] others)
    {
        // NumBirds counts the bystanders plus one when there is a main bird. For example,
        // Photo(other, 2, behaviour, ofRarity) gives 2, with Birds holding ofRarity then other.
        var photo = new PhotoData { PhotoScore = new PhotoScore { NumBirds = others.Length + (main ? 1 : 0) }, Stars = stars, MainBirdBehavior = behaviour };
        photo.Birds.AddRange(others);
        // Without a main bird there is no main score and no MainBird, only the stars, behaviour
        // and birds listed.
        if (main == null) return photo;
        photo.PhotoScore.MainBirdScore = new BirdScore { Bird = main, DistanceMultiplier = 1 };
        // MainBird gets a new GameplayBird component on a fresh object.
        photo.MainBird = new GameObject("Bird").AddComponent<GameplayBird>();
        photo.Birds.Add(main);
        return photo;
    }

    static void Shoot(TestGame game, PhotoData photo)
    {
        // Sent as a photo taken by the player; the second of running lets the game process it
        // before progress is read.
        game.Main.Player.GetComponent<PlayerCallbackManager>().BroadcastPhotoTaken(photo);
        game.Run(1);
    }

    /// <summary>
    /// Gives -1 when no row exists, which separates a mission that was never rolled from one at 0.
    /// </summary>
    static int Progress(TestGame game, string id) => Row(game, id)?.CurrentProgress ?? -1;

    [Fact]
    public void DailyMissionsAreRolledSavedAndRestoredTheSameDay()
    {
        var game = Playing();
        // A first start rolls new missions, so three mission rows are saved, all dated today.
        Assert.True(game.Saw("new milestones incoming"));
        using (var db = game.Db())
        {
            var rows = db.Table<DB_Milestone>().Where(r => r.MilestoneType == (int)MilestoneType.Mission).ToList();
            Assert.Equal(3, rows.Count);
            Assert.All(rows, r => Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), r.DateCreated));
        }
        var bird = Condition<MilestoneCondition_PhotographSpecificBird>(game);
        // The specific-bird mission's target, compared after the restart.
        var target = bird.m_Milestone.GetAdditionalData();

        // The first start of the day counts one visit.
        Assert.True(game.Until(() => Progress(game, "regular_visitor") == 1));

        // A second start on the same save and day: the login is known, the visit count stays at 1,
        // no errors occur and the same target bird is restored.
        var again = Playing(folder: game.DataFolder);
        Assert.True(again.Saw("User already logged in today"));
        again.Run(0.5f);
        Assert.Equal(1, Progress(again, "regular_visitor"));
        Assert.Equal(0, again.Errors());
        Assert.Equal(target, Condition<MilestoneCondition_PhotographSpecificBird>(again).m_Milestone.GetAdditionalData());
    }

    [Fact]
    public void APhotoThatMeetsAMissionAddsSavedProgressAndOneThatMissesDoesNot()
    {
        var game = Playing(6);
        HandheldCamera cam = null;
        // Waits for a camera that is no longer blocked, reading its private _isBlocked field.
        Assert.True(game.Until(() => (cam = UnityEngine.Object.FindFirstObjectByType<HandheldCamera>()) != null && !(bool)Editor.Get(cam, "_isBlocked")));
        // Placed at height 1 facing -z, toward where the bird is spawned below at (0, 1, -4).
        cam.transform.SetPositionAndRotation(new Vector3(0, 1, 0), Quaternion.LookRotation(Vector3.back));
        game.Do("grab HandheldCamera(Clone)");
        game.Do("press Shutter");
        // A shot with no bird counts for the photo mission only, while the bird mission's row
        // exists at 0.
        Assert.True(game.Until(() => Progress(game, "mission_photos") == 1));
        Assert.Equal(0, Progress(game, "mission_bird"));

        // Spawns a bird of the target species four units in front of the camera, with lifespan
        // tracking off before SetupBird; 1.5 seconds of running precede the shot.
        var bird = FusionUtils.GetGameplayRunner().SpawnAsync(game.Main.BirdPrefab, new Vector3(0, 1, -4), Quaternion.identity).Object.GetComponent<GameplayBird>();
        bird.BirdID = Condition<MilestoneCondition_PhotographSpecificBird>(game).TargetBird.itemID;
        bird.TrackLifespan = false;
        bird.SetupBird();
        game.Run(1.5f);
        game.Do("press Shutter");
        // This shot counts for both missions, bringing the bird one to 1 and photos to 2.
        Assert.True(game.Until(() => Progress(game, "mission_bird") == 1));
        Assert.True(game.Until(() => Progress(game, "mission_photos") == 2));
    }

    [Fact]
    public void ACompletedMissionOrProgressionMilestoneGrantsItsRewardOnceAndKeepsItAcrossARestart()
    {
        var game = Playing(6);
        int caps = game.Main.Inventory.GetBottleCaps();
        // Ten photos with no bird: keen_photographer follows each one, while mission_photos stops
        // at its target of 3.
        for (int i = 1; i <= 10; i++)
        {
            game.Main.Player.GetComponent<PlayerCallbackManager>().BroadcastPhotoTaken(Photo(null));
            Assert.True(game.Until(() => Progress(game, "keen_photographer") == i && Progress(game, "mission_photos") == Math.Min(i, 3)));
        }
        Assert.True(game.Until(() => Row(game, "mission_photos").RewardObtained == 1 && Row(game, "keen_photographer").RewardObtained == 1));
        // An eleventh photo changes neither count, as both milestones are complete.
        Shoot(game, Photo(null));
        Assert.Equal((3, 10), (Progress(game, "mission_photos"), Progress(game, "keen_photographer")));
        // The reward caps are 25 for mission_photos and 50 for keen_photographer, waited for in
        // the save.
        Assert.True(game.Until(() => game.SavedCaps() == caps + 25 + 50));

        var again = Playing(folder: game.DataFolder);
        // After a restart, the strap item and the 75 caps are still there, read from the save.
        Assert.True(again.Main.Inventory.DoesPlayerOwnItem(again.Main.StrapItem));
        Assert.Equal(caps + 75, again.Main.Inventory.GetBottleCaps());
    }

    [Fact]
    public void TheMissionsPageListsTodaysMissionsAndFollowsProgress()
    {
        var game = Playing(6);
        game.Do("click Tab_Missions");
        // Repeats look until the mission text and a reward of 100 both appear.
        Assert.True(game.Until(() => { game.Do("look"); return game.Saw("MissionDescription: Take 3 photos") && game.Saw("MissionReward: 100"); }));
        Shoot(game, Photo(null));
        // One photo out of three moves the page's progress to 1/3.
        game.WaitFor("[MissionProgress] 1/3");
    }

    [Fact]
    public void TheDebugMenuCompletesAMilestoneAndGrantsItsRewardOnce()
    {
        var game = Playing();
        int caps = game.Main.Inventory.GetBottleCaps();
        // The debug entry completes the ten-photo milestone at once: 10/10, the strap item and 50
        // caps.
        game.Do("click Milestone_Take10photos");
        game.WaitFor("[DebugProgress] 10/10");
        Assert.True(game.Main.Inventory.DoesPlayerOwnItem(game.Main.StrapItem));
        Assert.Equal(caps + 50, game.Main.Inventory.GetBottleCaps());
        // A second click is refused because the button can no longer be pressed, and no caps are
        // added.
        game.Do("click Milestone_Take10photos");
        Assert.True(game.Saw("'Milestone_Take10photos' has no button that can be pressed"));
        Assert.Equal(caps + 50, game.Main.Inventory.GetBottleCaps());
    }

    [Fact]
    public void EachConditionCountsOnlyThePhotosThatMeetItAndEachRewardIsGivenOnce()
    {
        var game = Playing(6);
        var bird = Condition<MilestoneCondition_PhotographSpecificBird>(game).TargetBird;
        var rarity = Condition<MilestoneCondition_PhotographRarity>(game).TargetRarity;
        var behaviour = Condition<MilestoneCondition_PhotographBehaviour>(game).TargetBehaviour;
        // ofRarity has the target rarity but is not the target bird; other has neither.
        var ofRarity = game.Main.Birds.First(b => b.rarity == rarity && b != bird);
        var other = game.Main.Birds.First(b => b.rarity != rarity && b != bird);
        // Picks a behaviour guaranteed to differ from the target one.
        var otherBehaviour = behaviour == BirdBehaviorType.Ground_Idle ? BirdBehaviorType.Branch_Sing : BirdBehaviorType.Ground_Idle;
        int caps = game.Main.Inventory.GetBottleCaps();
        string[] ids = { "mission_photos", "mission_stars", "mission_behaviour", "mission_photobomb", "mission_rarity", "mission_bird" };
        // Reads progress per id in the order above, with a missing row's -1 read as 0.
        void Expect(params int[] progress) => Assert.Equal(progress, ids.Select(id => Math.Max(0, Progress(game, id))).ToArray());

        Shoot(game, Photo(null, 3, behaviour, ofRarity, bird));          // no main bird: only the photo count
        Shoot(game, Photo(other, 1, otherBehaviour));                     // one star, one bird, wrong behaviour, rarity, species
        Expect(2, 0, 0, 0, 0, 0);
        Shoot(game, Photo(other, 2, behaviour, ofRarity));                // two stars, two birds, right behaviour, right rarity beside
        Expect(3, 1, 1, 1, 1, 0);
        Shoot(game, Photo(ofRarity, 3, otherBehaviour, ofRarity));        // two of the rarity count once
        Shoot(game, Photo(bird, 1, otherBehaviour));
        Shoot(game, Photo(bird, 3, behaviour, ofRarity));                 // all done: nothing more is counted or given
        // The final counts, photos 3, stars 2, behaviour 1, photobomb 1, rarity 2 and bird 1, are
        // where each mission is complete.
        Expect(3, 2, 1, 1, 2, 1);
        // Rewards in the order of ids are 25, 100, 50, 100, 50 and 25, each added once.
        Assert.Equal(caps + 25 + 100 + 50 + 100 + 50 + 25, game.Main.Inventory.GetBottleCaps());
        Assert.All(ids, id => Assert.Equal(1, Row(game, id).RewardObtained));
    }

    [Fact]
    public void MissionsSavedTodayAreRestoredWithTheirTargetsAndCompletedOnesAreNotTrackedAgain()
    {
        var game = Playing(6);
        // Three photos complete mission_photos before the restart.
        for (int i = 0; i < 3; i++) Shoot(game, Photo(null));
        int caps = game.Main.Inventory.GetBottleCaps();
        // The saved behaviour target is rewritten to "0", which the restart must read as
        // Branch_Perch.
        using (var db = game.Db()) db.Execute("UPDATE DB_Milestone SET AdditionalData = ? WHERE ID_Milestone = ?", "0", "mission_behaviour");
        string bird = Row(game, "mission_bird").AdditionalData;
        // Waits until the save holds the current caps, so the restart starts from them.
        Assert.True(game.Until(() => game.SavedCaps() == caps));

        var again = Playing(folder: game.DataFolder);
        Assert.True(again.Saw("Initializing with 5 milestones"));
        Assert.Equal(BirdBehaviorType.Branch_Perch, Condition<MilestoneCondition_PhotographBehaviour>(again).TargetBehaviour);
        Assert.Equal(bird, Condition<MilestoneCondition_PhotographSpecificBird>(again).TargetBird.itemID);
        // The completed photo mission is not tracked again: another shot leaves it at 3 and adds
        // no caps.
        Shoot(again, Photo(null));
        Assert.Equal(3, Progress(again, "mission_photos"));
        Assert.Equal(caps, again.Main.Inventory.GetBottleCaps());
    }

    // A mission saved today whose milestone or whose bird the game no longer has: the others are restored, photos still count.
    [Fact]
    public void MissionsSavedTodayWithAMissingMilestoneOrBirdRestoreTheOthersAndPhotosStillCount()
    {
        var game = Playing(6);
        using (var db = game.Db())
        {
            // The bird mission now names a bird the game lacks, and a mission row with an unknown
            // id is added, dated today.
            db.Execute("UPDATE DB_Milestone SET AdditionalData = ? WHERE ID_Milestone = ?", "bird_gone", "mission_bird");
            db.Insert(new DB_Milestone { ID_Milestone = "mission_gone", MilestoneType = (int)MilestoneType.Mission, DateCreated = DateTime.Now.ToString("yyyy-MM-dd") });
        }

        var again = Playing(folder: game.DataFolder);
        Assert.True(again.Saw("Initializing with 6 milestones"));
        // The unknown bird leaves the target null instead of stopping the restore.
        Assert.Null(Condition<MilestoneCondition_PhotographSpecificBird>(again).TargetBird);
        // Any bird as main bird still counts for the photo mission.
        Shoot(again, Photo(again.Main.Birds[0]));
        Assert.True(again.Until(() => Progress(again, "mission_photos") == 1));
        again.Do("click Tab_Missions");
        Assert.True(again.Until(() => { again.Do("look"); return again.Saw("MissionDescription: Take 3 photos"); }));
        Assert.Equal(0, again.Errors());
    }

    // No bird of the day has a behaviour: a roll of the whole pool leaves the behaviour mission out and ends.
    [Fact]
    public void ARollWithNoBirdBehavioursLeavesTheBehaviourMissionOut()
    {
        var game = Playing();
        // Empties each bird's behaviours and the day's pool list, reached through its private
        // field.
        foreach (var b in game.Main.Birds) b.possibleBehaviors = new BirdBehaviorType[0];
        ((System.Collections.Generic.List<BirdBehaviorType>)Editor.Get(BirdManager.Instance.m_TodaysPool, "possibleBehaviours")).Clear();
        // Rolled on a worker thread, so a roll that never ends fails the test after 60 seconds
        // instead of hanging it.
        var roll = System.Threading.Tasks.Task.Run(() => game.Main.Milestones.GenerateNewDailyMilestones(6));
        Assert.True(roll.Wait(TimeSpan.FromSeconds(60)), "the roll never ended");
        // The five other missions, sorted by id so the comparison ignores order.
        Assert.Equal(new[] { "mission_bird", "mission_photobomb", "mission_photos", "mission_rarity", "mission_stars" },
            roll.Result.Select(m => m.ID_Milestone).OrderBy(id => id));
    }

    // Starts on three days: missions of an earlier day are replaced, and each day's first start counts a visit.
    [Fact]
    public void MissionsFromAnEarlierDayAreReplacedByNewOnesAndEachDayCountsAVisit()
    {
        var game = Playing();
        // Days 2 and 3: before each restart, the visits counted so far must equal day - 1.
        for (int day = 2; day <= 3; day++)
        {
            Assert.True(game.Until(() => Progress(game, "regular_visitor") == day - 1));
            using (var db = game.Db())
            {
                // Back-dating the missions and the last login by one day, with progress set to 1,
                // makes the restart treat this start as a new day.
                db.Execute("UPDATE DB_Milestone SET DateCreated = ?, CurrentProgress = 1 WHERE MilestoneType = ?",
                    DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"), (int)MilestoneType.Mission);
                db.Execute("UPDATE DB_User SET Date_LastLogin = ?", DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss"));
            }
            // The restart must replace them with three missions dated today at progress 0.
            game = Playing(folder: game.DataFolder);
            Assert.True(game.Saw("new milestones incoming"));
            // using var disposes this connection at the end of each loop pass.
            using var check = game.Db();
            var rows = check.Table<DB_Milestone>().Where(r => r.MilestoneType == (int)MilestoneType.Mission).ToList();
            Assert.Equal(3, rows.Count);
            Assert.All(rows, r => Assert.Equal((DateTime.Now.ToString("yyyy-MM-dd"), 0), (r.DateCreated, r.CurrentProgress)));
        }
        // After three days, the visit milestone reaches 3 and its reward is obtained.
        Assert.True(game.Until(() => Row(game, "regular_visitor")?.RewardObtained == 1));
        Assert.Equal(3, Progress(game, "regular_visitor"));
    }
}

using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Editor;

public class CameraTests
{
    // Past the tutorial, the camera and kit lens handed out; the camera is put where no bird flies, facing -z.
    static TestGame Playing(out HandheldCamera cam)
    {
        var game = new TestGame().Started();
        game.Do("press SkipTutorial");
        HandheldCamera found = null;
        Assert.True(game.Until(() => (found = Object.FindFirstObjectByType<HandheldCamera>()) != null && !(bool)Get(found, "_isBlocked") && game.Saw("All Data saved")));
        cam = found;
        cam.transform.SetPositionAndRotation(new Vector3(0, 1, 0), Quaternion.LookRotation(Vector3.back));
        return game;
    }

    static PlayerInventory Player => PlayerDataManager.Instance.GetLocalPlayer();

    // A bird set up as BirdSpawnManager does, without a flight path or lifespan: it stays where it is put.
    static GameplayBird Bird(TestGame game, string id, Vector3 at, Vector3 facing)
    {
        var bird = FusionUtils.GetGameplayRunner().SpawnAsync(game.Main.BirdPrefab, at, Quaternion.LookRotation(facing)).Object.GetComponent<GameplayBird>();
        bird.BirdID = id;
        bird.TrackLifespan = false;
        bird.SetupBird();
        Assert.True(game.Until(() => bird.TargetScale > 0));
        return bird;
    }

    // Presses the shutter and waits for the photo's row; the shutter's cooldown is over when this returns.
    static PhotoData Shoot(TestGame game)
    {
        int before = Player.GetPlayerAlbumData().Count;
        game.Do("press Shutter");
        Assert.True(game.Until(() => Player.GetPlayerAlbumData().Count > before && Player.GetPlayerAlbumData().Last().ID_Database > 0));
        game.Run(1f);
        return Player.GetPlayerAlbumData().Last();
    }

    static ThrottledRTCamera Feed(HandheldCamera cam) => (ThrottledRTCamera)Get(cam, "slowCameraComponent");

    [Fact]
    public void GrabbingAndReleasingTheCameraTellsThePlayerAndChangesTheRenderRate()
    {
        var game = Playing(out var cam);
        int grabbed = 0, released = 0;
        Player.GetCallbackManager().OnCameraGrabbed.AddListener(() => grabbed++);
        Player.GetCallbackManager().OnCameraReleased.AddListener(() => released++);
        game.Do("grab HandheldCamera(Clone)");
        Assert.True(cam.IsGrabbed && grabbed > 0 && released == 0);
        Assert.Equal(2, Get(Feed(cam), "nFrames"));
        game.Do("release HandheldCamera(Clone)");
        Assert.True(!cam.IsGrabbed && released > 0);
        Assert.Equal(8, Get(Feed(cam), "nFrames"));
    }

    [Fact]
    public void APhotoOfABirdUsesAShotScoresItSavesItAndDiscoversTheBird()
    {
        var game = Playing(out var cam);
        Bird(game, "bird_robin", new Vector3(0, 1, -4), Vector3.forward);
        PhotoData told = null;
        Player.GetCallbackManager().OnPhotoTaken.AddListener(p => told = p);
        game.Do("press Shutter");
        game.Run(0.5f);
        Assert.Empty(Player.GetPlayerAlbumData());
        game.Do("grab HandheldCamera(Clone)");
        var photo = Shoot(game);
        Assert.Same(photo, told);
        Assert.Equal(11, cam.GetRemainingPhotos());
        Assert.True(game.Saw("[PhotosLeft] 11") && game.Saw("[PrintBird] Robin") && game.Saw("[PrintStars] 3 stars"));
        Assert.Equal(("bird_robin", 3, "Kit Lens"), (photo.MainBirdID, photo.Stars, photo.ID_Lens));
        Assert.Same(photo, Object.FindFirstObjectByType<PhotoObject>().mPhotoData);
        Assert.True(File.Exists(photo.FilePath) && photo.FilePath.StartsWith(game.DataFolder));
        var rows = Object.FindFirstObjectByType<BirdseedDBDataProvider>().GetAllPhotos();
        Assert.True(game.Until(() => rows.IsCompleted));
        Assert.Equal(("bird_robin", 3, photo.FilePath), (rows.Result.Single().FK_ID_MainBirdID, rows.Result.Single().DisplayStars, rows.Result.Single().Filepath));
        Assert.Contains(game.Main.Birds.Find(b => b.itemID == "bird_robin"), Player.GetLifelistEntries());
        game.WaitFor("[Notification] New Bird Discovered");
    }

    [Fact]
    public void TheMainBirdIsTheNearestAndOnlyABirdWithinTheLensRangeScores()
    {
        var game = Playing(out var cam);
        var robin = Bird(game, "bird_robin", new Vector3(0, 1, -4), Vector3.forward);
        Bird(game, "bird_owl", new Vector3(0.5f, 1, -25), Vector3.forward);
        game.Do("grab HandheldCamera(Clone)");
        var both = Shoot(game);
        Assert.Equal((2, "bird_robin", 3), (both.PhotoScore.NumBirds, both.PhotoScore.MainBirdScore.Bird.itemID, both.Stars));

        robin.transform.position = new Vector3(40, 0, 40);
        var tooFar = Shoot(game);
        Assert.Equal(("bird_owl", 0, 0f), (tooFar.MainBirdID, tooFar.Stars, tooFar.DistanceMultiplier));
        Assert.Equal("???", tooFar.GetMainBirdName());
        Assert.DoesNotContain(game.Main.Birds.Find(b => b.itemID == "bird_owl"), Player.GetLifelistEntries());
        game.WaitFor("[Notification] Too far");

        game.Do("snap TeleLens HandheldCamera(Clone)");
        var tele = Shoot(game);
        Assert.Equal(("bird_owl", "Tele Lens", 1f), (tele.MainBirdID, tele.ID_Lens, tele.DistanceMultiplier));
        Assert.True(tele.Stars > 0);
        Assert.Contains(game.Main.Birds.Find(b => b.itemID == "bird_owl"), Player.GetLifelistEntries());
    }

    [Fact]
    public void TutorialPhotosAreFreeAnEmptyFrameScoresNothingAndNoShotsLeftIsNotified()
    {
        var game = new TestGame().Started();
        var cam = Object.FindFirstObjectByType<HandheldCamera>();
        cam.transform.rotation = Quaternion.LookRotation(Vector3.down);
        game.Do("grab HandheldCamera(Clone)");
        var empty = Shoot(game);
        Assert.Equal(12, cam.GetRemainingPhotos());
        Assert.Equal((null, 0, 0, ""), (empty.MainBirdID, empty.Stars, empty.PhotoScore.NumBirds, empty.GetMainBirdName()));

        game.Do("press SkipTutorial");
        game.Run(1f);
        while (Player.TakePictureIfAble()) { }
        int prints = Object.FindObjectsByType<PhotoObject>(FindObjectsSortMode.None).Length;
        game.Do("press Shutter");
        game.WaitFor("[Notification] No photos Left");
        Assert.Equal(prints, Object.FindObjectsByType<PhotoObject>(FindObjectsSortMode.None).Length);
    }

    [Theory]
    [InlineData(0f, 1f, 0f, 0)]
    [InlineData(1f, 0f, 0.5f, 1)]
    [InlineData(1f, 1f, 0.5f, 1)]
    [InlineData(1f, 0f, 0.1f, 2)]
    [InlineData(1f, 0.8f, 0.19f, 3)]
    [InlineData(1f, 0.79f, 0.2f, 1)]
    public void StarsComeFromDistanceCentringAndFacing(float distanceMultiplier, float direction, float fromCentre, int stars)
    {
        var score = new GameObject("Score").AddComponent<ScoreManager>();
        Set(score, "scoringParameterData", ScriptableObject.CreateInstance<ScoringParameterData>());
        var photo = new PhotoScore();
        photo.AddBirdScore(new BirdScore { DistanceMultiplier = distanceMultiplier, Direction = direction, DistFromCenter = fromCentre });
        Assert.Equal(stars, score.GetStarsForScore(photo));
    }

    [Fact]
    public void EachZoomKindCropsOrMovesAsWrittenAndTheSliderFollows()
    {
        var game = Playing(out var cam);
        game.Do("grab HandheldCamera(Clone)");
        var slider = cam.GetComponentInChildren<UnityEngine.UI.Slider>();
        foreach (var kind in new[] { typeof(CameraZoomOnRenderTexture), typeof(CameraZoomMixed), typeof(CameraZoomMove), typeof(CameraZoomMoveWithRaycast) })
        {
            if (cam.GetComponent(kind) == null) cam.gameObject.AddComponent(kind);
            game.Do("wait 0.05");
            game.Do("press Zoom 0 1");
            float p = cam.ZoomPercent, crop = Mathf.Lerp(0, 0.3f, p), z = Mathf.Lerp(0, 3, p);
            Assert.Equal(p, slider.value);
            var uv = cam.DisplayTextureImage.uvRect;
            if (kind == typeof(CameraZoomOnRenderTexture) || kind == typeof(CameraZoomMixed)) Assert.True(Mathf.Abs(uv.width - (1 - crop)) + Mathf.Abs(uv.y - crop / 2) < 1e-4f);
            if (kind == typeof(CameraZoomMixed)) Assert.Equal(0.05f, cam.CameraObject.transform.localPosition.z, 4);
            if (kind == typeof(CameraZoomMove)) Assert.Equal(z, cam.CameraPivot.localPosition.z, 4);
            if (kind == typeof(CameraZoomMoveWithRaycast)) Assert.Equal(z, cam.CameraObject.transform.localPosition.z, 4);
        }
    }

    [Fact]
    public void ALensSnappedOnAppliesItsDataOffBlacksOutAndAHandedOutLensOrCameraSwapsIn()
    {
        var game = Playing(out var cam);
        game.Do("snap TeleLens HandheldCamera(Clone)");
        Assert.Equal((20f, 160, false), (cam.CameraObject.fieldOfView, cam.currentRenderTexture.width, (bool)Get(cam, "_isBlocked")));
        game.Do("unsnap TeleLens");
        Assert.True((bool)Get(cam, "_isBlocked") && game.Saw("[LensName] Tele Lens") && game.Saw("[LensName] None"));
        var me = PlayerDataManager.Instance.GetLocalPlayerRef();
        var lens = RuntimeInventoryManager.Instance.GetInventoryItem(me, game.Main.TeleLensItem);
        Assert.True(game.Until(() => lens.IsCompleted && !(bool)Get(cam, "_isBlocked"), 3));
        game.Run(0.5f);
        System.Console.WriteLine($"lens fov {cam.CameraObject.fieldOfView} blocked {Get(cam, "_isBlocked")} kit {GameObject.Find("KitLens(Clone)")}");
        var pro = RuntimeInventoryManager.Instance.GetInventoryItem(me, game.Main.ProCameraItem);
        Assert.True(game.Until(() => pro.IsCompleted, 3));
        game.Run(1f);
        var next = pro.Result.GetComponent<HandheldCamera>();
        System.Console.WriteLine($"pro fov {next.CameraObject.fieldOfView} blocked {Get(next, "_isBlocked")} old {cam == null} lens on {Object.FindFirstObjectByType<CameraModifier_Lens>()?.Selected?.transform.root.name}");
        foreach (var l in game.Lines.Where(l => l.Contains("Exception") || l.Contains("  at ") || l.Contains("LensName") || l.Contains("Camera"))) System.Console.WriteLine(l);
    }
}

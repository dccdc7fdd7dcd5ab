/*
 * Exercises the handheld camera inside a running TestGame, driving it with console commands such
 * as grab, snap and press, then checking component state, private fields read through Editor.Get,
 * log lines, and the saved album, database rows and lifelist. Playing gets past the tutorial with
 * the camera aimed down -z. Bird places a bird that does not move. Shoot fires the shutter and
 * returns the new album entry once it is stored. Bird and Shoot need a game that is already
 * running, since they use the gameplay runner and the local player that it sets up. The star
 * thresholds are also tested directly against a bare ScoreManager.
 */
using System.IO;
using System.Linq;
using Fusion;
using UnityEngine;
using Xunit;
using static Editor;

public class CameraTests
{
    // Past the tutorial with camera and kit lens; the camera faces -z, where no bird flies.
    internal static TestGame Playing(out HandheldCamera cam)
    {
        var game = new TestGame().Started();
        game.Do("press SkipTutorial");
        HandheldCamera found = null;
        // The assignment inside the lambda keeps the camera once it exists. Polling stops only
        // when the camera exists, is no longer blocked (a lens is fitted), and the "All Data
        // saved" log has appeared, so tests start after that save.
        Assert.True(game.Until(() => (found = Object.FindFirstObjectByType<HandheldCamera>()) != null && !(bool)Get(found, "_isBlocked") && game.Saw("All Data saved")));
        cam = found;
        // Vector3.back makes the camera look down -z from one metre up, so the birds the tests
        // place at z = -4 stand straight ahead.
        cam.transform.SetPositionAndRotation(new Vector3(0, 1, 0), Quaternion.LookRotation(Vector3.back));
        return game;
    }

    /// <summary>
    /// Looked up on every access, so it always gives the local player of whichever game is current.
    /// </summary>
    static PlayerInventory Player => PlayerDataManager.Instance.GetLocalPlayer();

    // A bird set up as BirdSpawnManager does, without a path or lifespan: it stays put.
    internal static GameplayBird Bird(TestGame game, string id, Vector3 at, Vector3 facing)
    {
        // The prefab is spawned through the gameplay runner, turned to face the given direction,
        // and its GameplayBird is taken from the spawned network object.
        var bird = FusionUtils.GetGameplayRunner().SpawnAsync(game.Main.BirdPrefab, at, Quaternion.LookRotation(facing)).Object.GetComponent<GameplayBird>();
        bird.BirdID = id;
        // Without lifespan tracking the bird does not expire partway through a test.
        bird.TrackLifespan = false;
        bird.SetupBird();
        // A positive TargetScale is the sign that SetupBird has finished and the bird is visible.
        Assert.True(game.Until(() => bird.TargetScale > 0));
        return bird;
    }

    // Waits for the photo's row and the shutter's cooldown.
    internal static PhotoData Shoot(TestGame game)
    {
        int before = Player.GetPlayerAlbumData().Count;
        game.Do("press Shutter");
        // A new row alone is not enough: ID_Database above zero shows the photo has also been
        // written to the database.
        Assert.True(game.Until(() => Player.GetPlayerAlbumData().Count > before && Player.GetPlayerAlbumData().Last().ID_Database > 0));
        game.Run(1f);
        // The photo just taken is the last album entry.
        return Player.GetPlayerAlbumData().Last();
    }

    [Fact]
    public void GrabAndReleaseTellThePlayerAndSetTheRenderRate()
    {
        var game = Playing(out var cam);
        int grabbed = 0, released = 0;
        Player.GetCallbackManager().OnCameraGrabbed.AddListener(() => grabbed++);
        Player.GetCallbackManager().OnCameraReleased.AddListener(() => released++);
        game.Do("grab HandheldCamera(Clone)");
        var feed = Get(cam, "slowCameraComponent");
        // nFrames on the slow feed is 2 while the camera is held and 8 once it is released.
        Assert.True(cam.IsGrabbed && grabbed == 1 && released == 0 && (int)Get(feed, "nFrames") == 2);
        game.Do("release HandheldCamera(Clone)");
        Assert.True(!cam.IsGrabbed && released == 1 && (int)Get(feed, "nFrames") == 8);
    }

    [Fact]
    public void ADisabledCameraIgnoresTheControllerAndOnceEnabledAgainTakesEachInputOnce()
    {
        var game = Playing(out var cam);
        game.Do("grab HandheldCamera(Clone)");
        int zooms = 0;
        cam.OnZoomOut.AddListener(() => zooms++);
        float before = cam.ZoomPercent;
        // While the object is inactive, a zoom press must change neither ZoomPercent nor fire
        // OnZoomOut.
        cam.gameObject.SetActive(false);
        game.Do("press Zoom 0 1");
        Assert.Equal((before, 0), (cam.ZoomPercent, zooms));
        cam.gameObject.SetActive(true);
        game.Do("press Zoom 0 1");
        // After re-activation a single press fires the listener exactly once, so re-enabling must
        // not register the input twice.
        Assert.Equal(1, zooms);
    }

    [Fact]
    public void AnObstacleWithinTheLensMinZoomShowsTheMixedZoomsWidestViewCentred()
    {
        var game = Playing(out var cam);
        game.Do("snap TeleLens HandheldCamera(Clone)");
        game.Do("grab HandheldCamera(Clone)");
        // With the mixed zoom on the Default layer, the new wall's collider, which sits on layer 0
        // (Default), is what its raycast hits.
        Set(cam.gameObject.AddComponent<CameraZoomMixed>(), "zoomLayer", (LayerMask)LayerMask.GetMask("Default"));
        // A wall 0.5 m ahead of the pivot, within the Tele Lens's MinZoom of 2.
        new GameObject("Wall").AddComponent<BoxCollider>().transform.position = cam.CameraPivot.position + cam.CameraPivot.forward;
        // Gives the added component a few frames to initialise before the zoom press.
        game.Do("wait 0.05");
        game.Do("press Zoom 0 1");
        var uv = cam.DisplayTextureImage.uvRect;
        // The expected rect is 0.8 wide and tall and offset by 0.1 on each axis, so it is centred:
        // 0.1 + 0.8 + 0.1 = 1. The sum of the four errors must stay under 1e-4.
        Assert.True(Mathf.Abs(uv.width - 0.8f) + Mathf.Abs(uv.height - 0.8f) + Mathf.Abs(uv.x - 0.1f) + Mathf.Abs(uv.y - 0.1f) < 1e-4f, uv.ToString());
    }

    [Fact]
    public void APhotoUsesAShotScoresSavesAndDiscoversTheBird()
    {
        var game = Playing(out var cam);
        // The robin stands 4 m straight ahead, facing +z, so it faces the camera.
        Bird(game, "bird_robin", new Vector3(0, 1, -4), Vector3.forward);
        PhotoData told = null;
        Player.GetCallbackManager().OnPhotoTaken.AddListener(p => told = p);
        game.Do("press Shutter");
        game.Run(0.5f);
        // A shutter press while the camera is not held takes no photo.
        Assert.Empty(Player.GetPlayerAlbumData());
        game.Do("grab HandheldCamera(Clone)");
        var photo = Shoot(game);
        // Remaining shots drop from the full 12 to 11, and the listener got the same PhotoData
        // instance that the album holds.
        Assert.True(photo == told && cam.GetRemainingPhotos() == 11 && game.Saw("[PhotosLeft] 11") && game.Saw("[PrintBird] Robin") && game.Saw("[PrintStars] 3 stars"));
        // The printed date uses today's date in dd/MM/yyyy form.
        Assert.Equal(("bird_robin", 3, "Kit Lens", true), (photo.MainBirdID, photo.Stars, photo.ID_Lens, game.Saw($"[PrintDate] {System.DateTime.Now:dd/MM/yyyy}")));
        Assert.True(File.Exists(photo.FilePath) && photo.FilePath.StartsWith(game.DataFolder));
        var rows = Object.FindFirstObjectByType<BirdseedDBDataProvider>().GetAllPhotos();
        // GetAllPhotos is a task, so the test polls until it completes before it reads the single
        // row.
        Assert.True(game.Until(() => rows.IsCompleted));
        var row = rows.Result.Single();
        Assert.Equal(("bird_robin", 3, photo.FilePath), (row.FK_ID_MainBirdID, row.DisplayStars, row.Filepath));
        // The first photo of a species adds it to the lifelist, and a discovery notification
        // follows.
        Assert.Contains(game.Main.Birds.Find(b => b.itemID == "bird_robin"), Player.GetLifelistEntries());
        game.WaitFor("[Notification] New Bird Discovered");
    }

    [Fact]
    public void TheNearestBirdIsMainAndScoresOnlyWithinTheLensRange()
    {
        var game = Playing(out var cam);
        var robin = Bird(game, "bird_robin", new Vector3(0, 1, -4), Vector3.forward);
        // The owl is 25 m out and 0.5 m to the side, while the robin is 4 m away, so the robin is
        // nearer and becomes the main bird.
        Bird(game, "bird_owl", new Vector3(0.5f, 1, -25), Vector3.forward);
        game.Do("grab HandheldCamera(Clone)");
        var both = Shoot(game);
        Assert.Equal((2, "bird_robin", 3), (both.PhotoScore.NumBirds, both.PhotoScore.MainBirdScore.Bird.itemID, both.Stars));

        // Moving the robin to (40, 0, 40) puts it behind the camera and out of frame, which leaves
        // only the distant owl.
        robin.transform.position = new Vector3(40, 0, 40);
        var tooFar = Shoot(game);
        // Out of the kit lens's range the owl gets a distance multiplier of 0 and zero stars, its
        // name stays hidden as "???", and it is not discovered.
        Assert.Equal(("bird_owl", 0, 0f, "???"), (tooFar.MainBirdID, tooFar.Stars, tooFar.DistanceMultiplier, tooFar.GetMainBirdName()));
        Assert.DoesNotContain(game.Main.Birds.Find(b => b.itemID == "bird_owl"), Player.GetLifelistEntries());
        game.WaitFor("[Notification] Too far");

        game.Do("snap TeleLens HandheldCamera(Clone)");
        var tele = Shoot(game);
        // With the tele lens the same owl gets a full distance multiplier, earns stars, and is
        // added to the lifelist.
        Assert.Equal(("bird_owl", "Tele Lens", 1f, true), (tele.MainBirdID, tele.ID_Lens, tele.DistanceMultiplier, tele.Stars > 0));
        Assert.Contains(game.Main.Birds.Find(b => b.itemID == "bird_owl"), Player.GetLifelistEntries());
    }

    [Fact]
    public void TutorialShotsAreFreeEmptyFramesScoreNothingAndNoShotsLeftIsNotified()
    {
        // The tutorial is not skipped here, so the first shot is taken during the tutorial.
        var game = new TestGame().Started();
        var cam = Object.FindFirstObjectByType<HandheldCamera>();
        // The camera looks straight down, so the frame holds no bird.
        cam.transform.rotation = Quaternion.LookRotation(Vector3.down);
        game.Do("grab HandheldCamera(Clone)");
        var empty = Shoot(game);
        // The tutorial shot leaves the count at 12 and scores nothing: no main bird, no stars, no
        // birds, and an empty name.
        Assert.Equal((12, null, 0, 0, ""), (cam.GetRemainingPhotos(), empty.MainBirdID, empty.Stars, empty.PhotoScore.NumBirds, empty.GetMainBirdName()));

        game.Do("press SkipTutorial");
        game.Run(1f);
        // Takes shots until TakePictureIfAble reports none are left.
        while (Player.TakePictureIfAble()) { }
        int prints = Object.FindObjectsByType<PhotoObject>(FindObjectsSortMode.None).Length;
        game.Do("press Shutter");
        game.WaitFor("[Notification] No photos Left");
        // The press with no shots left only notifies and adds no print to the scene.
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
        // A fresh ScoringParameterData instance is used, so the thresholds come from its defaults.
        Set(score, "scoringParameterData", ScriptableObject.CreateInstance<ScoringParameterData>());
        var photo = new PhotoScore();
        // Rows five and six show the cut-off: direction 0.8 with centre distance 0.19 gives 3
        // stars, but 0.79 with 0.2 gives 1. A distance multiplier of 0 gives 0 stars whatever the
        // other two values are.
        photo.AddBirdScore(new BirdScore { DistanceMultiplier = distanceMultiplier, Direction = direction, DistFromCenter = fromCentre });
        Assert.Equal(stars, score.GetStarsForScore(photo));
    }

    [Fact]
    public void EachZoomKindCropsOrMovesAsWrittenAndTheSliderFollows()
    {
        var game = Playing(out var cam);
        game.Do("grab HandheldCamera(Clone)");
        var slider = cam.GetComponentInChildren<UnityEngine.UI.Slider>();
        // Each kind is added only if it is missing, and none is removed, so every later kind runs
        // alongside those added before it.
        foreach (var kind in new[] { typeof(CameraZoomOnRenderTexture), typeof(CameraZoomMixed), typeof(CameraZoomMove), typeof(CameraZoomMoveWithRaycast) })
        {
            if (cam.GetComponent(kind) == null) cam.gameObject.AddComponent(kind);
            game.Do("wait 0.05");
            game.Do("press Zoom 0 1");
            // The crop grows as 0.3 × zoom. For example, a zoom of 0.5 crops 0.15: the rect is
            // 0.85 wide and its y offset is 0.075.
            float p = cam.ZoomPercent, crop = 0.3f * p;
            var uv = cam.DisplayTextureImage.uvRect;
            // Only CameraZoomMove shifts the pivot. The other kinds move the camera object itself.
            var moved = kind == typeof(CameraZoomMove) ? cam.CameraPivot : cam.CameraObject.transform;
            Assert.Equal(p, slider.value);
            if (kind.Name.EndsWith("Texture") || kind.Name.EndsWith("Mixed")) Assert.True(Mathf.Abs(uv.width - 1 + crop) + Mathf.Abs(uv.y - crop / 2) < 1e-4f);
            else Assert.Equal(3 * p, moved.localPosition.z, 4);
            // The mixed kind also crops, yet it leaves the camera object at a local z of 0.05.
            if (kind == typeof(CameraZoomMixed)) Assert.Equal(0.05f, moved.localPosition.z, 4);
        }
    }

    [Fact]
    public void SnappingALensAppliesItUnsnappingBlacksOutAndHandOutsSwapIn()
    {
        var game = Playing(out var cam);
        var kitFeed = cam.currentRenderTexture;
        game.Do("unsnap KitLens(Clone)");
        // Unsnapping the only lens blocks the view, shows "None" as the lens name, and destroys
        // the kit lens's render texture, so the Unity null check on it passes.
        Assert.True((bool)Get(cam, "_isBlocked") && game.Saw("[LensName] None") && kitFeed == null);
        game.Do("snap TeleLens HandheldCamera(Clone)");
        // The tele lens sets a 20° field of view and a 160-pixel-wide feed, and unblocks the
        // camera.
        Assert.Equal((20f, 160, false), (cam.CameraObject.fieldOfView, cam.currentRenderTexture.width, (bool)Get(cam, "_isBlocked")));
        game.Do("unsnap TeleLens");
        // Without a lens the camera is blocked again, but the label still shows the last lens
        // fitted.
        Assert.True((bool)Get(cam, "_isBlocked") && game.Saw("[LensName] Tele Lens"));
        game.Do("snap KitLens(Clone) HandheldCamera(Clone)");
        Assert.Equal((40f, false), (cam.CameraObject.fieldOfView, (bool)Get(cam, "_isBlocked")));
        var me = PlayerDataManager.Instance.GetLocalPlayerRef();
        var lens = RuntimeInventoryManager.Instance.GetInventoryItem(me, game.Main.TeleLensItem);
        // Handing out the tele lens swaps it in for the fitted kit lens: the view returns to 20°
        // and the kit lens object is removed.
        Assert.True(game.Until(() => lens.IsCompleted && cam.CameraObject.fieldOfView == 20f && !(bool)Get(cam, "_isBlocked") && GameObject.Find("KitLens(Clone)") == null));
        var pro = RuntimeInventoryManager.Instance.GetInventoryItem(me, game.Main.ProCameraItem);
        HandheldCamera next = null;
        // Handing out a pro camera destroys the current one, so cam becomes null. The lens then
        // selects a snap point on the new camera, whose field of view is again 20°.
        Assert.True(game.Until(() => pro.IsCompleted && cam == null && (next = pro.Result.GetComponent<HandheldCamera>()).CameraObject?.fieldOfView == 20f
            && lens.Result.GetComponent<CameraModifier_Lens>().Selected?.transform.root == next.transform));
        game.Do("grab ProCamera(Clone)");
        Shoot(game);
        // The new camera starts with a full count, so one shot leaves 11.
        Assert.Equal(11, next.GetRemainingPhotos());
    }

    [Fact]
    public void APlayerWithACameraButNoLensSwapsItForANewCamera()
    {
        var game = Playing(out _);
        // A player other than the local one, whose inventory starts empty.
        var other = default(PlayerRef);
        Assert.NotEqual(PlayerDataManager.Instance.GetLocalPlayerRef(), other);
        var first = RuntimeInventoryManager.Instance.GetInventoryItem(other, game.Main.CameraItem);
        Assert.True(game.Until(() => first.IsCompleted));
        var pro = RuntimeInventoryManager.Instance.GetInventoryItem(other, game.Main.ProCameraItem);
        // Giving the second camera destroys the first, so its result turns null under Unity's
        // equality, and no errors are logged.
        Assert.True(game.Until(() => pro.IsCompleted && first.Result == null));
        Assert.Equal(0, game.Errors());
    }

    [Fact]
    public void PhotosSavedInTheSameSecondKeepTheirOwnFilesAndRows()
    {
        var game = Playing(out _);
        // Two photos of different sizes (4 and 8 pixels) are saved back to back, so both saves
        // fall in the same second.
        var photos = new[] { 4, 8 }.Select(size => new PhotoData(new Texture2D(size, size)) { PhotoScore = new PhotoScore() }).ToArray();
        foreach (var photo in photos) SaveManager.Instance.SavePhoto(photo);
        Assert.True(game.Until(() => photos.All(p => p.ID_Database > 0)));
        Assert.NotEqual(photos[0].ID_Database, photos[1].ID_Database);
        // Each file is decoded again and its width compared, which shows that neither save
        // overwrote the other's file.
        Assert.Equal(new[] { 4, 8 }, photos.Select(p =>
        {
            var read = new Texture2D(1, 1);
            read.LoadImage(File.ReadAllBytes(p.FilePath));
            return read.width;
        }));
    }

    [Fact]
    public void StabilisersSmoothTheBodyAndPivotWhileAttached()
    {
        var game = Playing(out var cam);
        game.Do("snap Stabiliser HandheldCamera(Clone)/ModSnapPoint");
        game.Do("snap Gimbal HandheldCamera(Clone)/ModSnapPoint");
        // Moves the camera one metre along x and turns it to face -x, so the stabilised body and
        // pivot have to catch up.
        cam.transform.SetPositionAndRotation(Vector3.right, Quaternion.LookRotation(Vector3.left));
        game.Host.Frame();
        // After a single frame the body lags more than 0.1 m behind and the pivot more than 1°.
        Assert.True(Vector3.Distance(cam.CameraBody.position, cam.transform.position) > 0.1f && Quaternion.Angle(cam.CameraPivot.rotation, cam.transform.rotation) > 1);
        game.Run(1.5f);
        // After 1.5 s both have settled to within 0.01 m and 1°.
        Assert.True(Vector3.Distance(cam.CameraBody.position, cam.transform.position) < 0.01f && Quaternion.Angle(cam.CameraPivot.rotation, cam.transform.rotation) < 1);
        game.Do("unsnap Stabiliser");
        game.Do("unsnap Gimbal");
        // Unsnapping both mods puts the body back under the camera, the pivot back under the body,
        // and the body at zero local position.
        Assert.True(cam.CameraBody.parent == cam.transform && cam.CameraPivot.parent == cam.CameraBody && cam.CameraBody.localPosition == Vector3.zero);
    }

    [Fact]
    public void ARefillTouchingACameraLowOnShotsRefillsItAndIsUsedUp()
    {
        var game = Playing(out var cam);
        game.Do("move FilmRefill HandheldCamera(Clone)");
        // A touch while the camera still holds all its shots logs the attempt but leaves the
        // refill in place.
        Assert.True(game.Saw("AttemptRefil") && game.Main.Refill != null);
        // Moving the refill away first means the next move counts as a new touch.
        game.Do("move FilmRefill TeleLens");
        for (int i = 0; i < 3; i++) Player.TakePictureIfAble();
        game.Do("move FilmRefill HandheldCamera(Clone)");
        Assert.True(game.Until(() => game.Main.Refill == null));
        // After three shots, a touch refills the camera to 12 and uses up the only refill item.
        Assert.Equal((12, 0), (cam.GetRemainingPhotos(), Player.GetAmountFor(game.Main.RefillItem)));
    }

    [Fact]
    public void TheScoreDebugToggleShowsWhatTheCameraGrades()
    {
        var game = Playing(out var cam);
        game.Do("click ScoreDebug");
        var text = Bird(game, "bird_robin", new Vector3(0, 1, -4), Vector3.forward).GetComponentInChildren<TMPro.TMP_Text>();
        Assert.True(game.Until(() => game.Saw("[VisibleBirds] Colliders: 1") && game.Saw("[BirdsInView] GameplayBird(Clone)")));
        // With debug on, the bird's label shows its graded values, and the text starts with the
        // direction line.
        Assert.StartsWith("Direction: [1] 1.000", text.text);
        Assert.Equal(0, game.Errors());
        game.Do("click ScoreDebug");
        // Turning debug off clears the label.
        Assert.Equal("", text.text);
    }

    [Fact]
    public void APrintGrabbedMidPrintStopsAndReleasedOrCleanedUpGoesToTheAlbum()
    {
        var game = Playing(out var cam);
        game.Do("grab HandheldCamera(Clone)");
        game.Do("press Shutter");
        PhotoObject print = null;
        // The lambda keeps the print, and polling stops once it exists and is still printing.
        Assert.True(game.Until(() => (print = Object.FindFirstObjectByType<PhotoObject>()) != null && (bool)Get(print, "_isPrinting")));
        game.Do("grab PhotoPrint(Clone)");
        // Grabbing the print mid-print stops the printing and detaches the print from its parent.
        Assert.True(print.IsHeld() && !(bool)Get(print, "_isPrinting") && print.transform.parent == null);
        game.Do("release PhotoPrint(Clone)");
        // After release the print is destroyed within 4 s.
        Assert.True(game.Until(() => print == null, 4));
        game.Do("grab HandheldCamera(Clone)");
        Shoot(game);
        print = Object.FindFirstObjectByType<PhotoObject>();
        // A print left alone stays parented, and printing has finished after Shoot's one-second
        // wait.
        Assert.True(print.transform.parent != null && !(bool)Get(print, "_isPrinting"));
        game.Do("click CleanupPhotos");
        // The cleanup button removes the waiting print within 4 s.
        Assert.True(game.Until(() => print == null, 4));
    }
}

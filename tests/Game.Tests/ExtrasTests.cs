/*
 * Covers the radio, queued notifications, the results page, the legacy and journal albums, the
 * demo's end conditions, resetting the save, the time manager and small scene tools. Radio tests
 * read the controller's private AudioSources by field name. EndTrack jumps a track to its end and
 * lets a tick pass so the radio can react. Radio builds a game without Started, sets shuffle and
 * the loop mode, runs half a second, then turns the radio on. The album tests reuse CameraTests'
 * helpers, then open a second TestGame on the same data folder to check what a restart reloads.
 */
using System.IO;
using System.Linq;
using Fusion;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;
using static Editor;

public class ExtrasTests
{
    static AudioSource Source(TestGame g, string field) => (AudioSource)Get(g.Main.Radio, field);
    /// <summary>
    /// Returns null when no clip is loaded, which is how the tests detect silence.
    /// </summary>
    static string Song(TestGame g) => Source(g, "musicSource").clip?.name;
    static string Text(Object page, string field) => ((TMP_Text)Get(page, field)).text;

    // The speaker's clock jumps to the end of the track, then the radio takes its turn.
    static void EndTrack(TestGame g)
    {
        var music = Source(g, "musicSource");
        // Setting time to the clip length puts playback at the end of the track.
        music.time = music.clip.length;
        g.Run(0.1f);
    }

    static TestGame Radio(RadioController.LoopMode mode, bool shuffle = false)
    {
        var g = new TestGame();
        g.Main.Playlist.shuffle = shuffle;
        // Loop mode is a private field, so it is set before the radio is first turned on.
        Set(g.Main.Radio, "loopMode", mode);
        g.Run(0.5f);
        g.Do("press Radio");
        return g;
    }

    [Fact]
    public void TheRadioTogglesPlaysOnInOrderAndPausesOutOfRange()
    {
        var game = new TestGame().Started();
        var music = Source(game, "musicSource");
        game.Do("press Radio");
        // Turning the radio on plays the click on the sfx source and starts the first track.
        Assert.True(Source(game, "sfxSource").isPlaying);
        Assert.Equal("Morning Song", Song(game));
        game.WaitFor("[Radio] music plays Morning Song, indicator on");
        EndTrack(game);
        Assert.Equal("Forest Walk", Song(game));
        Assert.True(music.isPlaying);

        game.Do("move Player FarField");
        // Leaving the radio's range pauses the music.
        Assert.False(music.isPlaying);
        game.Do("press Radio");
        // A press made while out of range leaves the radio powered.
        Assert.True((bool)Get(game.Main.Radio, "_powered"));
        game.Do("move Player Clearing");
        Assert.True(music.isPlaying);
        // Back in range, the same track resumes instead of moving on.
        Assert.Equal("Forest Walk", Song(game));

        game.Do("press Radio");
        Assert.True(game.Until(() => music.clip == null, 2));
        // Once off, the clip is cleared within 2 s and the static is muted.
        Assert.Equal(0f, Source(game, "staticSource").volume);
        game.Do("press Radio");
        // Turning the radio on again moves to the next track, not back to the first.
        Assert.Equal("Evening Calm", Song(game));
        Assert.Equal(0, game.Errors());
    }

    [Theory]
    [InlineData(RadioController.LoopMode.All, "Forest Walk", "Evening Calm", "Morning Song")]
    [InlineData(RadioController.LoopMode.None, "Forest Walk", "Evening Calm", null)]
    [InlineData(RadioController.LoopMode.One, "Morning Song", "Morning Song", "Morning Song")]
    public void AtATrackEndTheLoopModePicksTheNext(RadioController.LoopMode mode, string first, string second, string third)
    {
        // Radio has already turned the radio on, so Morning Song is playing when the loop starts.
        var game = Radio(mode);
        var next = new[] { first, second, third };
        foreach (var song in next)
        {
            EndTrack(game);
            Assert.Equal(song, Song(game));
        }
        // The source still plays exactly when the third expected song is not null. In None mode,
        // playback stops after the last track.
        Assert.Equal(next[2] != null, Source(game, "musicSource").isPlaying);
        game.WaitFor(next[2] != null ? "indicator on" : "[Radio] music silent, indicator idle");
    }

    [Fact]
    public void ShufflePlaysEveryTrackOnceACycle()
    {
        var game = Radio(RadioController.LoopMode.All, shuffle: true);
        // Records the opening track plus five more, which makes two cycles of three.
        var played = new System.Collections.Generic.List<string> { Song(game) };
        for (int i = 0; i < 5; i++)
        {
            EndTrack(game);
            played.Add(Song(game));
        }
        Assert.Equal(3, played.Take(3).Distinct().Count());
        // Each group of three is all different, so every track plays once per cycle.
        Assert.Equal(3, played.Skip(3).Distinct().Count());
    }

    [Fact]
    public void TheIndicatorFlickersWithinItsRangeAndAPlaylistOfEmptySlotsLeavesTheRadioSilent()
    {
        var game = new TestGame();
        game.Run(0.5f);
        Set(game.Main.Radio, "flickerEnabled", true);
        // Setting both ends of each range to the same value makes the flicker fixed: half
        // brightness every 0.05 s.
        Set(game.Main.Radio, "flickerIntensityRange", new Vector2(0.5f, 0.5f));
        Set(game.Main.Radio, "flickerIntervalRange", new Vector2(0.05f, 0.05f));
        var indicator = ((Renderer)Get(game.Main.Radio, "indicatorRenderer")).material;
        float Green() => indicator.GetColor(Shader.PropertyToID("_BaseColor")).g;
        game.Do("press Radio");

        // The on colour's green is 0.95: at half brightness it stays at 0.475, never darker.
        Assert.True(game.Until(() => Mathf.Abs(Green() - 0.475f) < 0.01f));
        float least = 1f, end = Time.realtimeSinceStartup + 1f;
        // Steps frames for one real second and records the darkest green seen.
        while (Time.realtimeSinceStartup < end)
        {
            game.Host.Frame();
            least = Mathf.Min(least, Green());
        }
        Assert.True(least > 0.46f, $"the indicator darkened to {least}");

        game.Do("press Radio");
        Assert.True(game.Until(() => Source(game, "musicSource").clip == null, 2));
        // A playlist made only of null entries gives the radio nothing to play.
        game.Main.Playlist.tracks = new System.Collections.Generic.List<AudioClip> { null, null };
        game.Do("press Radio");
        game.WaitFor("[Radio] music silent, indicator idle");
        Assert.False(Source(game, "musicSource").isPlaying);
        Assert.Equal(0, game.Errors());
    }

    [Fact]
    public void NotificationsShowOneAfterAnotherForTheirDurations()
    {
        var game = new TestGame().Started();
        var display = game.Main.NotificationText;
        // The first notification shows at once, and the second waits in the queue.
        NotificationSystem.Show(new NotificationData("First") { Duration = 0.5f });
        NotificationSystem.Show(new NotificationData { Title = "Second", Message = "Two", Duration = 1f });
        Assert.Equal("First", display.text);
        float start = Time.realtimeSinceStartup;
        // The display joins title and message with a newline.
        Assert.True(game.Until(() => display.text == "Second\nTwo", 3));
        // The second appears after the first's 0.5 s. The window allows 0.4 to 0.8 s.
        Assert.InRange(Time.realtimeSinceStartup - start, 0.4f, 0.8f);
        Assert.True(game.Until(() => display.text == "", 3));
        // The display clears after the second's further 1 s, so about 1.5 s from the start, within
        // 1.4 to 2 s.
        Assert.InRange(Time.realtimeSinceStartup - start, 1.4f, 2f);
        // The log joins title and message with " / ".
        Assert.True(game.Saw("[Notification] Second / Two"));
    }

    [Fact]
    public void TheResultsPageListsAndHighlightsPhotosAndAClickHighlightsOne()
    {
        var game = new TestGame();
        game.Run(0.5f);
        var page = game.Main.Results;
        var first = new Texture2D(4, 4);
        page.AddPhoto(first, "Robin", "A red breast.", new BirdScore { NumPointsInFrameScore = 3, Direction = 0.5f, DistFromCenter = 0.25f });
        page.AddPhoto(new Texture2D(4, 4), "Blue Jay", "Loud.", null);
        Assert.Equal(2, ((GameObject)Get(page, "m_PhotoContainer")).transform.childCount);
        // The photo added last is highlighted. Its null score leaves the breakdown empty.
        Assert.Equal("Blue Jay", Text(page, "m_BirdName"));
        Assert.Equal("", Text(page, "m_ScoreBreakdown"));

        // Clicking an entry named BirdPhoto(Clone) highlights the Robin photo.
        game.Do("click BirdPhoto(Clone)");
        Assert.Equal("Robin", Text(page, "m_BirdName"));
        Assert.Equal("A red breast.", Text(page, "m_Description"));
        // The breakdown lists visibility, direction and distance from centre, each on its own
        // line, followed by the total.
        Assert.Equal("Visibility: 3\nDirection: 0.5\nDistance from center: 0.25\nTotal: 0", Text(page, "m_ScoreBreakdown"));
        // The highlight shows the very texture instance that was passed in.
        Assert.Same(first, ((UnityEngine.UI.RawImage)Get(page, "m_HighlightPhoto")).texture);
    }

    [Fact]
    public void TheLegacyAlbumListsPhotosFromTheirFilesAndShowsTheSelectedOne()
    {
        // Two photos of two birds: the camera faces each in turn.
        var game = CameraTests.Playing(out var cam);
        game.Do("grab HandheldCamera(Clone)");
        CameraTests.Bird(game, "bird_robin", new Vector3(0, 1, -4), Vector3.forward);
        CameraTests.Shoot(game);
        // The pigeon stands 4 m along +x, facing -x, so it faces the camera once the camera turns
        // to +x.
        CameraTests.Bird(game, "bird_pigeon", new Vector3(4, 1, 0), Vector3.left);
        cam.transform.rotation = Quaternion.LookRotation(Vector3.right);
        var taken = CameraTests.Shoot(game);
        game.Do("click AlbumToggle");
        var entries = ((GameObject)Get(game.Main.LegacyAlbum, "m_PhotoAlbumEntriesContainer")).transform;
        Assert.Equal(2, entries.childCount);
        // The second entry is the pigeon photo, taken last.
        UnityEngine.EventSystems.EventSystem.Click(entries.GetChild(1).gameObject);
        Assert.Equal(("Pigeon", taken.Date_Taken), (Text(game.Main.LegacyAlbum, "m_MainPhotoBird"), Text(game.Main.LegacyAlbum, "m_MainPhotoDate")));
        // The direction and visibility texts are the main bird score's values converted with
        // ToString.
        Assert.Equal(taken.PhotoScore.MainBirdScore.Direction.ToString(), Text(game.Main.LegacyAlbum, "m_MainPhotoDirection"));
        Assert.Equal(taken.PhotoScore.MainBirdScore.NumPointsInFrameScore.ToString(), Text(game.Main.LegacyAlbum, "m_MainPhotoVisibility"));
        Assert.NotEqual("", Text(game.Main.LegacyAlbum, "m_MainPhotoDistance"));
        Assert.NotNull(((UnityEngine.UI.Image)Get(game.Main.LegacyAlbum, "m_MainPhotoSprite")).sprite);
        game.Main.LegacyAlbum.Show(true);
        // Showing the album again keeps the same two entries and adds no duplicates.
        Assert.Equal(2, entries.childCount);

        // After a restart the photos come from the save, without their score.
        var again = new TestGame(dataFolder: game.DataFolder);
        // The second game is ready once the saved album holds both photos.
        Assert.True(again.Until(() => again.Main.Inventory.GetDataToSave()?.PhotoAlbumData?.Count == 2));
        again.Do("click AlbumToggle");
        entries = ((GameObject)Get(again.Main.LegacyAlbum, "m_PhotoAlbumEntriesContainer")).transform;
        foreach (var (index, bird) in new[] { (0, "Robin"), (1, "Pigeon") })
        {
            UnityEngine.EventSystems.EventSystem.Click(entries.GetChild(index).gameObject);
            // Both entries show the same date string as the last photo. The direction text is
            // empty because the reloaded photos have no score.
            Assert.Equal((bird, taken.Date_Taken, ""), (Text(again.Main.LegacyAlbum, "m_MainPhotoBird"), Text(again.Main.LegacyAlbum, "m_MainPhotoDate"),
                Text(again.Main.LegacyAlbum, "m_MainPhotoDirection")));
        }
        Assert.Equal(0, game.Errors() + again.Errors());
    }

    [Fact]
    public void APhotoWhoseFileIsGoneStillLoadsAndIsListedAndHidingTheLegacyAlbumFreesItsRows()
    {
        var game = CameraTests.Playing(out _);
        game.Do("grab HandheldCamera(Clone)");
        // The first photo's file is deleted right after the shot, before the second shot is taken.
        File.Delete(CameraTests.Shoot(game).FilePath);
        CameraTests.Shoot(game);
        game.Do("click AlbumToggle");
        var entries = ((GameObject)Get(game.Main.LegacyAlbum, "m_PhotoAlbumEntriesContainer")).transform;
        Assert.Equal(2, entries.childCount);
        // Keeps each entry's sprite and texture so the test can check that they are destroyed
        // later.
        var sprites = Enumerable.Range(0, 2).Select(i => ((UnityEngine.UI.Image)Get(entries.GetChild(i).GetComponent<PhotoAlbumEntry>(), "m_PhotoImage")).sprite).ToArray();
        var textures = sprites.Select(s => s.texture).ToArray();
        game.Do("click AlbumToggle");
        // Hiding the album removes the entries and destroys their sprites and textures, so the
        // Unity null checks pass.
        Assert.True(game.Until(() => entries.childCount == 0 && sprites.All(s => s == null) && textures.All(t => t == null)));
        // The journal's album reads the photos again, the one whose file is gone too.
        game.Do("click Tab_Album");
        // The journal's list shows two active rows, one for each photo.
        Assert.True(game.Until(() => GameObject.Find("AlbumList").GetComponent<UIList>().activeInstances.Count(r => r.activeSelf) == 2));

        var again = new TestGame(dataFolder: game.DataFolder);
        Assert.True(again.Until(() => again.Main.Inventory.GetDataToSave()?.PhotoAlbumData?.Count == 2));
        again.Do("click AlbumToggle");
        // After a restart both photos are still listed, the one with no file included.
        Assert.Equal(2, ((GameObject)Get(again.Main.LegacyAlbum, "m_PhotoAlbumEntriesContainer")).transform.childCount);
        Assert.Equal(0, game.Errors() + again.Errors());
    }

    [Fact]
    public void TheDemoEndsWhenItsFreeTimeRunsOut()
    {
        var game = new TestGame(MainScene.DemoName).Started();
        // One second of free demo time, so the end screen follows soon after the tutorial is
        // skipped.
        Set(game.Main.GameManager, "_freeDemoTime", 1f);
        game.Do("press SkipTutorial");
        game.WaitFor("The demo's final screen is shown.");
        Assert.True(game.Main.DemoFinalScreen.activeSelf);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void RunningOutOfPhotosEndsOnlyTheDemo(bool demo)
    {
        var game = new TestGame(demo ? MainScene.DemoName : MainScene.Name).Started();
        game.Do("press SkipTutorial");
        // Waits for milestones to become active before the shots run out.
        Assert.True(game.Until(() => game.Saw("Milestones active")));
        game.Run(1);
        var player = PlayerDataManager.Instance.GetLocalPlayer();
        // Uses up every shot through the player's own check.
        while (player.TakePictureIfAble()) { }
        game.Run(0.2f);
        Assert.Equal(demo, game.Main.DemoFinalScreen.activeSelf);
        // Only the demo starts its end routine and shows the final screen.
        Assert.Equal(demo, Get(game.Main.GameManager, "demoRoutine") != null);
    }

    [Fact]
    public void ResettingTheSaveRestartsTheGameWithANewProfile()
    {
        var game = new TestGame().Started();
        var before = game.Main;
        // Keeps the current runner so the test can later check that it has been destroyed.
        var runner = NetworkRunner.Instances.First();
        game.Do("click ResetSave");
        game.WaitFor("Data erased");
        // A second welcome title within 20 s shows the game has restarted.
        Assert.True(game.Until(() => game.Lines.Count(l => l.Contains("[Title] Welcome")) == 2, 20));
        Assert.NotSame(before, game.Main);
        Assert.True(runner == null);
        // A new user profile was created once at the first start and once after the reset.
        Assert.Equal(2, game.Lines.Count(l => l.Contains("Created new user")));
        Assert.Equal(0, game.Errors());
    }

    [Fact]
    public void TimeSlowsAndStopsForItsDurationsWithCooldownsAndBirdsFollow()
    {
        var game = new TestGame();
        var time = game.Main.TimeManager;
        // A half-second slow with a one-second cooldown keeps the test short.
        time.TimeSlowDuration = 0.5f;
        time.TimeSlowCooldown = 1f;
        var animator = GameObject.Find("PerchedBird").GetComponent<Animator>();
        game.Run(0.5f);
        game.Do("click SlowTime");
        // Slowing halves the time scale, and the bird's animator gets the same value.
        Assert.Equal(0.5f, time.TimeScale);
        Assert.Equal(0.5f, animator.GetFloat("TimeScale"));
        game.Do("click StopTime");
        // Stop is ignored while a slow is running.
        Assert.Equal(0.5f, time.TimeScale);
        Assert.True(game.Until(() => time.TimeScale == 1f, 2));
        game.Do("click SlowTime");
        // Slow is ignored during its cooldown, so the scale stays at 1.
        Assert.Equal(1f, time.TimeScale);
        game.Do("click StopTime");
        // Stop can still be used during the slow's cooldown and sets the animator's time scale to
        // 0.
        Assert.Equal(0f, animator.GetFloat("TimeScale"));
        Assert.True(game.Until(() => time.TimeScale == 1f, 4));
        game.Do("click SlowTime");
        // Once the cooldown has passed, slow works again.
        Assert.Equal(0.5f, time.TimeScale);
    }

    [Fact]
    public void TheSmallSceneToolsDoTheirJobs()
    {
        // Clearing the pipeline lets the test check that the scene restores it and logs a warning.
        GraphicsSettings.defaultRenderPipeline = null;
        var game = new TestGame();
        game.Run(0.5f);
        Assert.NotNull(GraphicsSettings.defaultRenderPipeline);
        Assert.True(game.Saw("[Warning] URP asset was null"));
        Assert.True(game.Saw("[VersionLabel] Ver. " + Application.version));
        // The serialiser logs an empty key/value/type dictionary as JSON.
        Assert.True(game.Saw("Json: {\"keys\":[],\"values\":[],\"types\":[]}"));

        Debug.Log("hello console");
        Debug.LogWarning("not shown");
        var console = GameObject.Find("ConsoleText").GetComponent<TMP_Text>().text;
        // The in-game console shows plain logs, each on its own line, and leaves out warnings.
        Assert.StartsWith("hello console\n", console);
        Assert.DoesNotContain("not shown", console);

        var rig = GameObject.Find("MarketingCamera").transform;
        game.Do("move ShotSpot FarField");
        // The rig moves toward the shot spot in FarField until x is within 0.05 of 60, within 3 s.
        Assert.True(game.Until(() => Mathf.Abs(rig.position.x - 60) < 0.05f, 3));
        game.Do("move Subject Radio");
        var lens = GameObject.Find("MarketingLens").transform;
        // Uses x = 2, z = 2 as the radio's position. Only the horizontal direction is compared
        // with the lens's forward vector.
        var toRadio = new Vector3(2 - lens.position.x, 0, 2 - lens.position.z).normalized;
        Assert.True(Vector3.Distance(toRadio, lens.forward) < 0.01f);

        var hide = GameObject.Find("BirdHide").GetComponent<Findable>();
        Assert.Same(hide, FindableRegistry.Find(game.Main.HideKey));
        Assert.Equal("Lookout", FindableRegistry.Find(game.Main.LookoutKey).name);
        Object.FindObjectsByType<Findable>(FindObjectsInactive.Include, FindObjectsSortMode.None).First(f => f.name == "HideSign").gameObject.SetActive(true);
        // Activating a second Findable with the same key logs the duplicate, and the first one
        // stays registered.
        Assert.True(game.Saw("Duplicate FindableKey 'Key_BirdHide'"));
        Assert.Same(hide, FindableRegistry.Find(game.Main.HideKey));

        game.Do("click QuitButton");
        // The quit button sets the engine's quit flag.
        Assert.True(Engine.QuitRequested);
    }
}

// The extras: the radio, the results page, the legacy photo album, the demo's final screen, time control with a perched
// bird, the settings panel (save reset, quit, version label, time buttons, album and console toggles), the on-screen
// console, the marketing camera and its retargeting lens, the graphics fail-safe, findable places and the save tester.
// The demo variant is the scene started under the name MainScene.DemoName: the same scene with the game manager's
// _isDemo set and a short free demo time. The player's body and the radio's range sit on the Ignore Raycast layer.
using System;
using System.Collections.Generic;
using System.Linq;
using DebugStuff;
using Oculus.Interaction;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Editor;

public partial class MainScene
{
    /// <summary>
    /// Compared with the active scene's name in BuildExtras to decide whether the demo flags are
    /// set.
    /// </summary>
    public const string DemoName = "MainDemo";

    public RadioController Radio;
    public RadioPlaylist Playlist;
    public ResultsPage Results;
    public PhotoAlbumManager LegacyAlbum;
    public CustomTimeManager TimeManager;
    public GameObject DemoFinalScreen;
    public FindableKey HideKey, LookoutKey;

    /// <summary>
    /// Order matters: BuildTimeControl and BuildAlbum run before BuildSettings, because settings
    /// buttons and toggles take TimeManager and LegacyAlbum as listener targets, which would
    /// otherwise still be null.
    /// </summary>
    partial void BuildExtras()
    {
        BuildRadio();
        BuildResultsPage();
        BuildAlbum();
        BuildTimeControl();
        BuildSettings();
        BuildSceneTools();

        DemoFinalScreen = Obj("DemoFinalScreen", UI.transform, false);
        var thanks = DemoFinalScreen.AddComponent<TextMeshProUGUI>();
        thanks.text = "Thanks for playing the demo!";
        DemoFinalScreen.AddComponent<ConsoleEcho>().Shown = "The demo's final screen is shown.";
        Set(GameManager, "demoFinalScreen", DemoFinalScreen);
        // Only a scene named exactly "MainDemo" gets _isDemo and a free demo time of 20.
        if (SceneManager.GetActiveScene().name == DemoName)
        {
            Set(GameManager, "_isDemo", true);
            Set(GameManager, "_freeDemoTime", 20f);
        }
    }

    void BuildRadio()
    {
        // The box's center at 0.9 and height of 1.8 make it span from the player's feet at 0 up to
        // 1.8 m, 0.6 m wide and deep.
        var body = Obj("PlayerBody", Player.transform);
        body.tag = "Player";
        body.layer = 2;
        var bodyBox = body.AddComponent<BoxCollider>();
        bodyBox.center = new Vector3(0, 0.9f, 0);
        bodyBox.size = new Vector3(0.6f, 1.8f, 0.6f);
        Obj("Clearing").transform.position = Vector3.zero;
        // Clearing sits at the origin and FarField 60 m along x.
        Obj("FarField").transform.position = new Vector3(60, 0, 0);

        // Makes an 8000 Hz mono clip with seconds × 8000 samples, for example 2 s gives 16000
        // samples.
        AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 8000), 1, 8000, false);
        // Three tracks in fixed order, since shuffle is off.
        Playlist = Asset<RadioPlaylist>("Radio Playlist", ("tracks", new List<AudioClip> { Clip("Morning Song", 2f), Clip("Forest Walk", 3f), Clip("Evening Calm", 2f) }), ("shuffle", false));

        var radioGo = Obj("Radio");
        radioGo.transform.position = new Vector3(2, 0, 2);
        radioGo.layer = 2;
        var range = radioGo.AddComponent<SphereCollider>();
        range.isTrigger = true;
        // A 3 m trigger sphere around the radio at (2, 0, 2) marks its range.
        range.radius = 3f;
        // playOnAwake is off, so each source stays silent until the RadioController plays it.
        AudioSource Source(string name)
        {
            var s = Add<AudioSource>(name, radioGo.transform);
            s.playOnAwake = false;
            return s;
        }
        var staticSource = Source("Static");
        staticSource.clip = Clip("Static", 1f);
        var music = Source("Music");
        var sfx = Source("Sfx");
        var indicator = Add<MeshRenderer>("Indicator", radioGo.transform);
        // The Readout below reads _BaseColor back from this material to tell which state the
        // indicator shows.
        indicator.sharedMaterial = new Material(Shader.Find("Universal Render Pipeline/Unlit"));

        Radio = radioGo.AddComponent<RadioController>();
        Set(Radio, "staticSource", staticSource);
        Set(Radio, "musicSource", music);
        Set(Radio, "sfxSource", sfx);
        Set(Radio, "radioOnSfx", Clip("Radio On", 0.4f));
        Set(Radio, "radioOffSfx", Clip("Radio Off", 0.4f));
        Set(Radio, "playlist", Playlist);
        Set(Radio, "toggleAction", Action("Radio"));
        Set(Radio, "requirePlayerInRange", true);
        // The range check uses the player's body box built above, which requirePlayerInRange
        // relies on.
        Set(Radio, "triggerForRange", bodyBox);
        Set(Radio, "indicatorRenderer", indicator);

        // The radio's on, idle and off colours are read once, here, so later changes to those
        // fields are not seen by the Readout.
        var colours = new (string name, Color colour)[] { ("on", (Color)Get(Radio, "onColor")), ("idle", (Color)Get(Radio, "idleColor")), ("off", (Color)Get(Radio, "offColor")) };
        radioGo.AddComponent<Readout>().Read = () =>
        {
            var c = indicator.sharedMaterial.GetColor(Shader.PropertyToID("_BaseColor"));
            // Picks the named colour with the smallest summed absolute RGB difference, ignoring
            // alpha. For example, c = (0.6, 0.5, 0.4) is 0.2 away from (0.5, 0.5, 0.5).
            string light = colours.OrderBy(n => Mathf.Abs(n.colour.r - c.r) + Mathf.Abs(n.colour.g - c.g) + Mathf.Abs(n.colour.b - c.b)).First().name;
            // A clip that is set but not playing counts as paused only when its time is past 0;
            // otherwise the music reads as silent.
            string song = music.isPlaying ? "plays " + music.clip.name : music.clip != null && music.time > 0f ? "paused in " + music.clip.name : "silent";
            return $"{(sfx.isPlaying ? "power click, " : "")}music {song}, indicator {light}";
        };
    }

    void BuildResultsPage()
    {
        // The entry prefab chains PokeInteractable → ButtonPokeHandler → BirdPictureInfo through
        // their m_Button fields.
        var photoPrefab = Prefab("BirdPhoto");
        var info = photoPrefab.AddComponent<BirdPictureInfo>();
        info.Photo = Add<RawImage>("Photo", photoPrefab.transform);
        var poke = photoPrefab.AddComponent<PokeInteractable>();
        var handler = photoPrefab.AddComponent<ButtonPokeHandler>();
        Set(handler, "m_Button", poke);
        Set(info, "m_Button", handler);

        Results = Add<ResultsPage>("ResultsPage", UI.transform);
        var container = Obj("ResultPhotos", Results.transform);
        Set(Results, "m_PhotoContainer", container);
        Set(Results, "m_BirdPhotoPrefab", photoPrefab);
        Set(Results, "m_HighlightPhoto", Add<RawImage>("ResultPhoto", Results.transform));
        var birdName = Add<TextMeshProUGUI>("ResultBird", Results.transform);
        birdName.gameObject.AddComponent<ConsoleEcho>();
        Set(Results, "m_BirdName", birdName);
        Set(Results, "m_Description", Add<TextMeshProUGUI>("ResultDescription", Results.transform));
        var score = Add<TextMeshProUGUI>("ResultScore", Results.transform);
        score.gameObject.AddComponent<ConsoleEcho>();
        Set(Results, "m_ScoreBreakdown", score);
        // ResultsFeed needs the page and the player's PlayerCallbackManager set before its Start
        // runs.
        var feed = Results.gameObject.AddComponent<ResultsFeed>();
        feed.Page = Results;
        feed.Callbacks = Player.GetComponent<PlayerCallbackManager>();
    }

    void BuildAlbum()
    {
        var entryPrefab = Prefab("AlbumEntry");
        var entry = entryPrefab.AddComponent<PhotoAlbumEntry>();
        Set(entry, "m_PhotoImage", Add<Image>("Image", entryPrefab.transform));
        Set(entry, "m_PhotoDate", Add<TextMeshProUGUI>("Date", entryPrefab.transform));
        Set(entry, "m_PhotoBirdName", Add<TextMeshProUGUI>("Bird", entryPrefab.transform));
        // Clicking an album entry calls PhotoSelected on that entry.
        entryPrefab.AddComponent<Button>().onClick.AddPersistentListener(entry, "PhotoSelected");

        var albumGo = Obj("LegacyAlbum", UI.transform);
        var canvas = albumGo.AddComponent<Canvas>();
        // The album canvas starts disabled and is handed to PhotoAlbumManager as mCanvas.
        canvas.enabled = false;
        LegacyAlbum = albumGo.AddComponent<PhotoAlbumManager>();
        Set(LegacyAlbum, "mCanvas", canvas);
        Set(LegacyAlbum, "m_PhotoAlbumEntryPrefab", entryPrefab);
        Set(LegacyAlbum, "m_PhotoAlbumEntriesContainer", Obj("AlbumEntries", albumGo.transform));
        Set(LegacyAlbum, "m_MainPhotoSprite", Add<Image>("AlbumPhoto", albumGo.transform));
        // Each pair is a PhotoAlbumManager field and the name of the text object made for it;
        // seven texts in all.
        foreach (var (field, name) in new[] { ("m_MainPhotoBird", "AlbumBird"), ("m_MainPhotoDate", "AlbumDate"), ("m_MainPhotoDirection", "AlbumDirection"),
            ("m_MainPhotoDistance", "AlbumDistance"), ("m_MainPhotoVisibility", "AlbumVisibility"), ("m_AddionalBirds", "AlbumOtherBirds"), ("m_MainPhotoTotal", "AlbumTotal") })
        {
            Set(LegacyAlbum, field, Add<TextMeshProUGUI>(name, albumGo.transform));
        }
        ((TMP_Text)Get(LegacyAlbum, "m_MainPhotoBird")).gameObject.AddComponent<ConsoleEcho>();
    }

    void BuildTimeControl()
    {
        TimeManager = Add<CustomTimeManager>("TimeManager", Managers.transform);
        TimeManager.TimeScale = 1f;
        Set(TimeManager, "m_TimeSlowScale", 0.5f);
        // Slow time runs at 0.5 for 3 s with a 5 s cooldown; stop time lasts 2 s with a 6 s
        // cooldown.
        TimeManager.TimeSlowDuration = 3f;
        TimeManager.TimeSlowCooldown = 5f;
        TimeManager.TimeStopDuration = 2f;
        TimeManager.TimeStopCooldown = 6f;

        var perched = Obj("PerchedBird");
        perched.transform.position = new Vector3(-3, 2, 4);
        var animator = perched.AddComponent<Animator>();
        animator.runtimeAnimatorController = new RuntimeAnimatorController(new AnimationClip { name = "Idle", length = 1f, isLooping = true });
        Set(perched.AddComponent<Bird>(), "m_Animator", animator);
        // Prints the animator's "TimeScale" parameter to at most two decimals, for example
        // "animator TimeScale 0.5".
        perched.AddComponent<Readout>().Read = () => $"animator TimeScale {animator.GetFloat("TimeScale"):0.##}";
    }

    void BuildSettings()
    {
        var settings = Obj("SettingsPanel", UI.transform);
        // With a null target no listener is added; QuitButton relies on this and does its own
        // work.
        Button SettingsButton(string name, UnityEngine.Object target, string method)
        {
            var b = Add<Button>(name, settings.transform);
            if (target != null) b.onClick.AddPersistentListener(target, method);
            return b;
        }
        SettingsButton("SlowTime", TimeManager, "SlowTime");
        SettingsButton("StopTime", TimeManager, "StopTime");
        // Find returns null when no child named "Save" exists under Managers, and GetComponent on
        // that null then throws.
        SettingsButton("ResetSave", Managers.transform.Find("Save").GetComponent<SaveManager>(), "ResetDatabaseAndRestart");
        SettingsButton("QuitButton", null, null).gameObject.AddComponent<QuitButton>();

        var version = Add<TextMeshProUGUI>("VersionLabel", settings.transform);
        Set(version.gameObject.AddComponent<AppVersionTextChanger>(), "mAppVersionText", version);
        version.gameObject.AddComponent<ConsoleEcho>();

        var albumToggle = Add<Toggle>("AlbumToggle", settings.transform);
        albumToggle.onValueChanged.AddPersistentListener(LegacyAlbum, "Show");

        var consoleGo = Obj("OnScreenConsole", UI.transform);
        var consoleCanvas = consoleGo.AddComponent<Canvas>();
        consoleCanvas.enabled = false;
        consoleGo.AddComponent<ConsoleToGUI>().text = Add<TextMeshProUGUI>("ConsoleText", consoleGo.transform);
        // "set_enabled" is the setter behind Canvas.enabled, so the toggle's value shows or hides
        // the console canvas.
        Add<Toggle>("ConsoleToggle", settings.transform).onValueChanged.AddPersistentListener(consoleCanvas, "set_enabled");
    }

    void BuildSceneTools()
    {
        var shotSpot = Obj("ShotSpot");
        shotSpot.transform.position = new Vector3(0, 1, -4);
        shotSpot.AddComponent<MarketingCameraTarget>();
        var rig = Obj("MarketingCamera");
        rig.transform.position = new Vector3(0, 3, -8);
        rig.AddComponent<SmoothFollow>();
        rig.AddComponent<SmoothRotation>();
        rig.AddComponent<MarketingCamera>();
        // Reports the rig's position to one decimal through Round.
        rig.AddComponent<Readout>().Read = () => $"at {Round(rig.transform.position)}";
        var lens = Obj("MarketingLens", rig.transform);
        lens.AddComponent<CameraRetarget>();
        lens.AddComponent<Readout>().Read = () => $"faces {Round(lens.transform.forward)}";
        Obj("Subject").AddComponent<CameraTarget>().transform.position = new Vector3(0, 0, 3);

        Set(Obj("GraphicsFailsafe", Managers.transform).AddComponent<GraphicsSettingsFailsafe>(), "urpAsset", Asset<UniversalRenderPipelineAsset>("URP Asset"));

        HideKey = Asset<FindableKey>("Key_BirdHide");
        LookoutKey = Asset<FindableKey>("Key_Lookout");
        Set(Obj("BirdHide").AddComponent<Findable>(), "key", HideKey);
        Set(Obj("Lookout").AddComponent<Findable>(), "key", LookoutKey);
        // BirdHide and HideSign share HideKey, so both are tied to the same key.
        Set(Obj("HideSign", null, false).AddComponent<Findable>(), "key", HideKey);

        Set(Add<SaveTester>("SaveTester", Managers.transform), "catalogue", ProgressionPool);
    }

    /// <summary>
    /// For example, (1.26, 0, -4) becomes "(1.3, 0.0, -4.0)".
    /// </summary>
    static string Round(Vector3 v) => $"({v.x:0.0}, {v.y:0.0}, {v.z:0.0})";
}

// The renderer's and speaker's stand-in for something the player sees or hears that is not a text: prints what Read
// returns once it has held for a few frames and differs from what was printed last.
public class Readout : MonoBehaviour
{
    /// <summary>
    /// Called every LateUpdate, so it must be assigned before the first frame; the builders set it
    /// right after AddComponent.
    /// </summary>
    public Func<string> Read;
    /// <summary>
    /// seen is the last value read and shown is the last value printed.
    /// </summary>
    string seen, shown;
    int held;

    /// <summary>
    /// Debounces the value. When it changes at frame 0, held resets to 0 and climbs on each later
    /// frame with the same value, so it prints at frame 8. Because held keeps growing past 8, the
    /// line is not repeated. A value that settles back to the one already shown is not printed
    /// again.
    /// </summary>
    void LateUpdate()
    {
        string now = Read();
        if (now != seen)
        {
            seen = now;
            held = 0;
        }
        else if (++held == 8 && now != shown)
        {
            shown = now;
            ConsoleInput.Output($"[{name}] {now}");
        }
    }
}

// The scene's caller for the results page, which nothing in the game's code calls: lists each photo the player takes,
// named "Result1", "Result2" and so on, so the console can point at it.
public class ResultsFeed : MonoBehaviour
{
    public ResultsPage Page;
    public PlayerCallbackManager Callbacks;
    int count;

    /// <summary>
    /// Subscribes in Start, so Page and Callbacks must already be set.
    /// </summary>
    void Start() => Callbacks.OnPhotoTaken.AddListener(Add);

    void OnDestroy() => Callbacks?.OnPhotoTaken?.RemoveListener(Add);

    void Add(PhotoData photo)
    {
        // With no main bird, the page gets "No bird" and an empty description. The score is passed
        // through ?. and can be null.
        var bird = photo.MainBird != null ? photo.MainBird.BirdDefinition : null;
        Page.AddPhoto(photo.PhotoTexture, bird != null ? bird.DisplayName : "No bird", bird != null ? bird.DefaultDescription : "", photo.PhotoScore?.MainBirdScore);
        var container = (GameObject)Editor.Get(Page, "m_PhotoContainer");
        // Relies on AddPhoto having appended the new entry as the container's last child. The
        // count is incremented before it is used, so the first photo is named "Result1".
        container.transform.GetChild(container.transform.childCount - 1).name = $"Result{++count}";
    }
}

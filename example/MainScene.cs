// The main scene, built in code as the editor would have saved it: the game's managers with their inspector
// references, the player, the UI, and placeholder content made as assets. Art and audio are blank placeholders.
// Each job's part of the scene is in a file of its own (MainScene.*.cs).
using System.Collections.Generic;
using Fusion;
using Meta.XR.MultiplayerBlocks.Fusion;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using static Editor;

public partial class MainScene
{
    /// <summary>
    /// The scene Program builds when no scene is named on the command line.
    /// </summary>
    public const string Name = "Main";

    public GameObject Managers, Player, UI;
    public InputActionAsset Actions;
    public PlayerInventory Inventory;
    public BirdSeedGameManager GameManager;
    public BirdseedConnectionService Connection;
    public UnlockableItemCatalogue Catalogue;
    public Milestone TutorialCompleted;
    public UnlockableItem CameraItem, FirstLens;
    public List<UnlockableItem> Items = new List<UnlockableItem>();
    public TutorialDirector Tutorial;
    public TMP_Text NotificationText;
    public ScoringParameterData Scoring;

    /// <summary>
    /// The order matters. Actions is made before BuildPlayer hands it to PlayerInput.
    /// TutorialCompleted exists before BuildManagers and BuildStores use it. Catalogue is built
    /// before BuildManagers gives it to the inventory data. Managers and UI exist before the
    /// builders that add children to them.
    /// </summary>
    public void Build()
    {
        Actions = ScriptableObject.CreateInstance<InputActionAsset>();
        Scoring = Asset<ScoringParameterData>("Scoring", ("DefaultNumberOfPhotos", 12));
        TutorialCompleted = Asset<Milestone>("Tutorial Completed", ("ID_Milestone", "tutorial_completed"), ("ProgressNeeded", 1));
        UI = Obj("UI");
        Add<Canvas>("Canvas", UI.transform);

        BuildPlayer();
        BuildCameraItems();
        Managers = Obj("Managers");
        BuildBirds();
        BuildCatalogue();
        BuildManagers();
        BuildCameraWiring();
        BuildUI();
        BuildTutorial();
        BuildMissions();
        BuildJournal();
        BuildStores();
        BuildSocial();
        BuildExtras();
        BuildTutorialTargets();
    }

    public InputActionReference Action(string name)
    {
        // Finds the action or adds it, so asking twice for a name such as "SkipTutorial" gives
        // references to one action.
        var action = Actions.FindAction(name) ?? Actions.AddAction(name);
        return InputActionReference.Create(action);
    }

    void BuildPlayer()
    {
        Player = Obj("Player");
        Player.AddComponent<PlayerCallbackManager>();
        Inventory = Player.AddComponent<PlayerInventory>();
        Player.AddComponent<PlayerInput>().actions = Actions;
        // The MainCamera tag is what lets Camera.main find the head camera.
        Add<Camera>("Head", Player.transform).tag = "MainCamera";
    }

    void BuildCatalogue()
    {
        Catalogue = Asset<UnlockableItemCatalogue>("Catalogue", ("items", Items));
    }

    void BuildManagers()
    {
        // The runner is a prefab, not a scene object; the connection service gets its
        // NetworkRunner component.
        var runner = Prefab("Runner");
        runner.AddComponent<NetworkEvents>();
        var runnerComponent = runner.AddComponent<NetworkRunner>();

        var connection = Obj("ConnectionService", Managers.transform);
        Connection = connection.AddComponent<BirdseedConnectionService>();
        Set(Connection, "runnerPrefab", runnerComponent);
        Set(Connection, "dontDestroyOnLoad", false);
        // Writes the session mode and code to the console whenever a session is ready.
        Connection.OnSessionReady += (mode, previous, runner, code) => ConsoleInput.Output($"[session] {mode} session ready ({code})");

        var save = Obj("Save", Managers.transform);
        save.AddComponent<BirdseedDBDataProvider>();
        save.AddComponent<SaveManager>();
        Add<FriendManager>("Friends", Managers.transform);
        var data = Add<PlayerDataManager>("PlayerData", Managers.transform);
        // Player data and runtime inventory each carry a NetworkObject.
        data.gameObject.AddComponent<NetworkObject>();
        Set(Add<InventoryDataManager>("InventoryData", Managers.transform), "catalogue", Catalogue);
        var runtime = Add<RuntimeInventoryManager>("RuntimeInventory", Managers.transform);
        runtime.gameObject.AddComponent<NetworkObject>();
        Set(Add<ScoreManager>("Score", Managers.transform), "scoringParameterData", Scoring);

        GameManager = Add<BirdSeedGameManager>("GameManager", Managers.transform);
        Set(GameManager, "tutorialCompletedMilestone", TutorialCompleted);
        Set(GameManager, "cameraItem", CameraItem);
        Set(GameManager, "firstLens", FirstLens);
        // CameraItem fills both the camera item and the handheld camera definition.
        Set(GameManager, "HandheldCameraDef", CameraItem);
        // An empty array rather than null.
        Set(GameManager, "joinRoomObjects", new NetworkObject[0]);
    }

    void BuildUI()
    {
        var defaults = Add<UIDefaults>("UIDefaults", UI.transform);
        // One 8 by 8 texture serves as both the default photo and the loading picture.
        var photo = new Texture2D(8, 8);
        Set(defaults, "DefaultPhotoTexture", photo);
        Set(defaults, "photoLoadingTexture", photo);
        Set(defaults, "rarityFrames", Asset<BirdRarityFrames>("Rarity Frames"));

        NotificationText = Add<TextMeshProUGUI>("Notification", UI.transform);
        Set(NotificationText.gameObject.AddComponent<NotificationSystem>(), "display", NotificationText);
        // This ConsoleEcho is given no Shown line, unlike the step picture and logo.
        NotificationText.gameObject.AddComponent<ConsoleEcho>();

        var logo = Obj("LogoController", UI.transform).AddComponent<LogoController>();
        var logoImage = Obj("Logo", logo.transform, false);
        logoImage.AddComponent<ConsoleEcho>().Shown = "The logo is shown.";
        Set(logo, "logo", logoImage);
    }

    /// <summary>
    /// In C#, calls to a partial void method with no implementing part are removed, so Build still
    /// compiles when one of these has no body.
    /// </summary>
    partial void BuildJournal();
    partial void BuildStores();
    partial void BuildSocial();
    partial void BuildExtras();
}

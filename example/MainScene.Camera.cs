// The camera items: two camera prefabs (render camera, body and pivot with their smoothing, CameraUI, shutter, zoom slider,
// score debug panel, ThrottledRTCamera, lens and mod snap points, grab interactable with its PointableUnityEventWrapper,
// a zoom behaviour), two lenses, the photo print prefab (PhotoObject, View_Photo), a film refill and two stabilisers
// placed in the scene, the score-debug toggle and the photo clean-up button.
using System.Collections.Generic;
using Fusion;
using Oculus.Interaction;
using Oculus.Interaction.HandGrab;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Editor;

public partial class MainScene
{
    public GameObject CameraPrefab, ProCameraPrefab, LensPrefab, TeleLensPrefab, PhotoPrefab, RefillPrefab, Refill, TeleLens;
    public UnlockableItem ProCameraItem, TeleLensItem, RefillItem;
    public LensModifierDataObject KitLensData, TeleLensData;

    /// <summary>
    /// Order matters here. PhotoPrefab is built first because MakeCamera stores it in each camera's
    /// m_PhotoObjectPrefab. Both lens data assets come before MakeLens, which stores them on the
    /// lens. RefillItem must exist before refill.unlockableItem is set.
    /// </summary>
    void BuildCameraItems()
    {
        // Both cameras share this one print prefab, so a change to MakePrint affects prints from
        // the handheld and the pro camera alike.
        PhotoPrefab = MakePrint();
        // The two cameras differ only in name and in the zoom component type passed on to
        // MakeCamera; everything else in the prefab is identical.
        CameraPrefab = MakeCamera("HandheldCamera", typeof(CameraZoomOnRenderTexture));
        ProCameraPrefab = MakeCamera("ProCamera", typeof(CameraZoomMixed));
        // Arguments are name, field of view, min zoom, max zoom, max distance and render texture
        // size. The kit lens gets fov 40, zoom 0 to 3, a 15 m reach and a 128 by 128 texture. The
        // tele lens gets fov 20, zoom 2 to 8, a 60 m reach and 160 by 160.
        KitLensData = LensData("Kit Lens", 40, 0, 3, 15, 128);
        TeleLensData = LensData("Tele Lens", 20, 2, 8, 60, 160);
        LensPrefab = MakeLens("KitLens", KitLensData, "lens_kit");
        TeleLensPrefab = MakeLens("TeleLens", TeleLensData, "lens_tele");

        // The itemID strings must match what MakeLens writes into each lens's unlockableItemID
        // ("lens_kit", "lens_tele"), or a lens will not line up with its unlockable item.
        CameraItem = Asset<UnlockableItem>("Camera", ("itemID", "camera"), ("DisplayName", "Camera"), ("GameplayTarget", CameraPrefab), ("unlockableItemClass", UnlockableItemClass.Camera));
        // Only the pro camera (300), the tele lens (150) and the refill (20) are marked as store
        // items with a soft currency price. The basic camera and kit lens are not.
        ProCameraItem = Asset<UnlockableItem>("Pro Camera", ("itemID", "camera_pro"), ("DisplayName", "Pro Camera"), ("GameplayTarget", ProCameraPrefab), ("unlockableItemClass", UnlockableItemClass.Camera), ("isStoreItem", true), ("SoftCurrencyPrice", 300));
        FirstLens = Asset<UnlockableItem>("Kit Lens", ("itemID", "lens_kit"), ("DisplayName", "Kit Lens"), ("GameplayTarget", LensPrefab), ("unlockableItemClass", UnlockableItemClass.Lens));
        TeleLensItem = Asset<UnlockableItem>("Tele Lens", ("itemID", "lens_tele"), ("DisplayName", "Tele Lens"), ("GameplayTarget", TeleLensPrefab), ("unlockableItemClass", UnlockableItemClass.Lens), ("isStoreItem", true), ("SoftCurrencyPrice", 150));

        RefillPrefab = Prefab("FilmRefill");
        // The prefab and the item refer to each other: the item's GameplayTarget is this prefab,
        // and the component's unlockableItem is the item. So the component is created first and
        // its item is filled in once RefillItem exists.
        var refill = RefillPrefab.AddComponent<CameraRefill>();
        var box = RefillPrefab.AddComponent<BoxCollider>();
        // A 0.1 m trigger cube, so the refill detects overlaps without physically pushing things.
        box.isTrigger = true;
        box.size = Vector3.one * 0.1f;
        RefillPrefab.AddComponent<GrabInteractable>();
        RefillItem = Asset<UnlockableItem>("Film Refill", ("itemID", "film_refill"), ("DisplayName", "Film Refill"), ("GameplayTarget", RefillPrefab), ("unlockableItemClass", UnlockableItemClass.Consumable),
            ("isConsumable", true), ("isStoreItem", true), ("SoftCurrencyPrice", 20), ("maxAmmount", 3));
        refill.unlockableItem = RefillItem;
        // Only these five items are added to Items; the prefabs themselves are not.
        Items.AddRange(new[] { CameraItem, ProCameraItem, FirstLens, TeleLensItem, RefillItem });

        // Placed in the scene, on the table beside the camera stand.
        Refill = Place(RefillPrefab, "FilmRefill", new Vector3(0.5f, 1f, 0.4f));
        // Refill and TeleLens hold scene copies made from the prefabs, not the prefabs themselves.
        TeleLens = Place(TeleLensPrefab, "TeleLens", new Vector3(-0.5f, 1f, 0.4f));
        // The stabilisers are built directly in the scene by MakeMod, with no prefab and no
        // unlockable item behind them.
        MakeMod<CameraMovementStabilizer>("Stabiliser", new Vector3(0.7f, 1f, 0.4f));
        MakeMod<CameraRotationStabilizer>("Gimbal", new Vector3(0.9f, 1f, 0.4f));
        var cleanup = Add<Button>("CleanupPhotos", UI.transform);
        // The listener target is a Test_PhotCleanupButton added to the button's own GameObject, so
        // the click calls its CleanupPhotos method.
        cleanup.onClick.AddPersistentListener(cleanup.gameObject.AddComponent<Test_PhotCleanupButton>(), "CleanupPhotos");
    }

    // After the managers exist: the score-debug toggle drives ScoreManager, and a new player starts with one film refill.
    void BuildCameraWiring()
    {
        // GetComponentInChildren searches under Managers, so the ScoreManager must already be
        // there when this runs. The toggle's bool is what reaches SetVisualizeScores.
        Add<Toggle>("ScoreDebug", UI.transform).onValueChanged.AddPersistentListener(Managers.GetComponentInChildren<ScoreManager>(), "SetVisualizeScores");
        ((List<UnlockableItem>)Get(GameManager, "itemsUnlockedByDefault")).Add(RefillItem);
    }

    /// <summary>
    /// Instantiate gives the copy a "(Clone)" suffix. Renaming it keeps the [name] prefix of
    /// console lines readable, for example "[TeleLens]".
    /// </summary>
    static GameObject Place(GameObject prefab, string name, Vector3 at)
    {
        var go = Object.Instantiate(prefab, at, Quaternion.identity);
        go.name = name;
        return go;
    }

    /// <summary>
    /// Wraps a LensModifierData in an asset named name + " Data", for example "Kit Lens Data". It
    /// has one LOD whose square texture size comes from size and whose maxDistance equals the lens
    /// MaxDistance. cameraDistance is fixed at 0.05 for every lens.
    /// </summary>
    static LensModifierDataObject LensData(string name, float fov, float minZoom, float maxZoom, float maxDistance, int size)
    {
        var data = new LensModifierData { DebugDisplayName = name, fieldOfView = fov, MinZoom = minZoom, MaxZoom = maxZoom, MaxDistance = maxDistance, cameraDistance = 0.05f,
            lODDatas = new[] { new CameraRenderTextureLODData { textureSize = new Vector2Int(size, size), maxDistance = maxDistance } } };
        // _displayName is set through the Editor helper rather than the initializer because it is
        // not one of the publicly set members used above.
        Set(data, "_displayName", name);
        return Asset<LensModifierDataObject>(name + " Data", ("cameraModifierData", data));
    }

    /// <summary>
    /// Builds the hierarchy root → BodyAnchor, Body (→ PivotAnchor, Pivot → RenderCamera), Grab,
    /// snap points, Throttled, CameraUI and PrintPoint. Each anchor is a sibling of the part it
    /// steadies, so the smoothing can pull the part back towards where it would sit.
    /// </summary>
    GameObject MakeCamera(string name, System.Type zoomKind)
    {
        var prefab = Prefab(name);
        prefab.AddComponent<NetworkObject>();
        var cam = prefab.AddComponent<HandheldCamera>();
        prefab.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
        // The zoom behaviour is added by Type, so any component type can be passed as zoomKind.
        prefab.AddComponent(zoomKind);
        prefab.AddComponent<CameraEcho>();
        var bodyAnchor = Obj("BodyAnchor", prefab.transform).transform;
        var body = Obj("Body", prefab.transform).transform;
        var pivotAnchor = Obj("PivotAnchor", body).transform;
        var pivot = Obj("Pivot", body).transform;
        Smoothing(body, bodyAnchor);
        Smoothing(pivot, pivotAnchor);
        var render = Add<Camera>("RenderCamera", pivot);
        var grab = Obj("Grab", prefab.transform);
        var grabInteractable = grab.AddComponent<GrabInteractable>();
        var wrapper = grab.AddComponent<PointableUnityEventWrapper>();
        // This single SnapInteractable is given to the camera twice, as both snapInteractable and
        // lensAttachmentPoint (see below).
        var snap = Obj("LensSnapPoint", prefab.transform).AddComponent<SnapInteractable>();
        // The mod snap point is not stored on the camera; it only exists in the hierarchy.
        Obj("ModSnapPoint", prefab.transform).AddComponent<SnapInteractable>();
        var throttled = Obj("Throttled", prefab.transform).AddComponent<ThrottledRTCamera>();
        // The throttled component renders from the same RenderCamera under Pivot, so it follows
        // zoom and stabilisation.
        Set(throttled, "sourceCamera", render);

        var ui = Obj("CameraUI", prefab.transform).AddComponent<CameraUI>();
        var photos = Add<TextMeshProUGUI>("PhotosLeft", ui.transform);
        var lens = Add<TextMeshProUGUI>("LensName", ui.transform);
        // ConsoleEcho on the photo count and lens name texts reports their changes to the console.
        photos.gameObject.AddComponent<ConsoleEcho>();
        lens.gameObject.AddComponent<ConsoleEcho>();
        Set(ui, "m_PhotoText", photos);
        Set(ui, "m_LensDisplayText", lens);
        Set(ui, "zoomAmmount", Add<TextMeshProUGUI>("Zoom", ui.transform));
        Set(ui, "handheldCamera", cam);
        // Empty arrays rather than null are stored for OfflineObjects and ColliderOverlaps.
        Set(ui, "OfflineObjects", new GameObject[0]);
        var shutter = Add<ShutterController>("Shutter", ui.transform);
        Set(shutter, "handheldCamera", cam);
        var blades = Add<Animator>("Blades", shutter.transform);
        // Animation events are sent to components on the Animator's own GameObject. That is why
        // CameraEcho sits on Blades: its Clicked method receives the Click clip's event.
        blades.gameObject.AddComponent<CameraEcho>();
        // The event fires 0.05 s into the 0.25 s clip, and its functionName must match
        // CameraEcho.Clicked.
        var click = new AnimationClip { name = "Click", length = 0.25f, events = new[] { new AnimationEvent { time = 0.05f, functionName = "Clicked" } } };
        blades.runtimeAnimatorController = new RuntimeAnimatorController(new AnimationClip { name = "Idle", length = 1f, isLooping = true }, click);
        var zoom = Add<UI_ZoomSlider>("ZoomSlider", ui.transform);
        // The Slider sits beside UI_ZoomSlider, and CameraEcho's Describe checks for a Slider
        // first, so this object reports "zoom 0.00"-style values.
        zoom.gameObject.AddComponent<Slider>();
        zoom.gameObject.AddComponent<CameraEcho>();
        Set(zoom, "photoCamera", cam);
        var debug = Add<CameraUIDebug>("ScoreDebugPanel", ui.transform);
        // Each debug field gets its own text: visibleBirdsText becomes object "VisibleBirds" and
        // birdsListText becomes "BirdsInView".
        foreach (var field in new[] { "visibleBirdsText", "birdsListText" })
        {
            var text = Add<TextMeshProUGUI>(field == "visibleBirdsText" ? "VisibleBirds" : "BirdsInView", debug.transform);
            text.gameObject.AddComponent<ConsoleEcho>();
            Set(debug, field, text);
        }

        Set(cam, "cameraPivot", pivot);
        Set(cam, "bodyObject", body);
        Set(cam, "m_RenderCamera", render);
        Set(cam, "cameraFeedDisplayImage", Add<RawImage>("Feed", ui.transform));
        Set(cam, "grabEventWrapper", wrapper);
        Set(cam, "grabInteractable", grabInteractable);
        Set(cam, "snapInteractable", snap);
        Set(cam, "lensAttachmentPoint", snap);
        Set(cam, "slowCameraComponent", throttled);
        Set(cam, "m_ScoringParameterData", Scoring);
        Set(cam, "m_PhotoObjectPrefab", PhotoPrefab);
        Set(cam, "m_PhotoPrintPoint", Obj("PrintPoint", prefab.transform).transform);
        Set(cam, "inputActionRef_Zoom", Action("Zoom"));
        Set(cam, "inputActionRef_CameraClickDirect", Action("Shutter"));
        Set(cam, "inputActionRef_CameraClickAxis", Action("ShutterAxis"));
        // Zoom runs from 0 to 1 at a speed of 15.
        Set(cam, "_zoomSpeed", 15f);
        Set(cam, "m_MaxZoom", 1f);
        Set(cam, "m_MinZoom", 0f);
        Set(cam, "ColliderOverlaps", new Collider[0]);
        // Only colliders on the Default layer count for birds and zoom interaction.
        cam.birdsAndZoomInteraction = LayerMask.GetMask("Default");
        return prefab;
    }

    // A stabiliser moves the part with SmoothFollow and SmoothRotation towards its anchor; both stay off until one attaches.
    static void Smoothing(Transform part, Transform anchor)
    {
        var follow = part.gameObject.AddComponent<SmoothFollow>();
        var rotation = part.gameObject.AddComponent<SmoothRotation>();
        follow.SetTargetTransform(anchor);
        rotation.SetTargetTransform(anchor);
        follow.enabled = rotation.enabled = false;
    }

    /// <summary>
    /// The itemID links this lens to its UnlockableItem. The Snap child's SnapInteractor is what
    /// attaches to a camera's LensSnapPoint SnapInteractable.
    /// </summary>
    GameObject MakeLens(string name, LensModifierDataObject data, string itemID)
    {
        var lens = Prefab(name);
        lens.AddComponent<NetworkObject>();
        var mod = lens.AddComponent<CameraModifier_Lens>();
        mod.lensUpgrade = data;
        mod.unlockableItemID = itemID;
        lens.AddComponent<CustomGrabbable>();
        Obj("HandGrab", lens.transform).AddComponent<HandGrabInteractable>();
        Obj("Snap", lens.transform).AddComponent<SnapInteractor>();
        return lens;
    }

    /// <summary>
    /// Unlike cameras and lenses, a mod gets no NetworkObject and no prefab; T must derive from
    /// CameraMod.
    /// </summary>
    static void MakeMod<T>(string name, Vector3 at) where T : CameraMod
    {
        var mod = Obj(name);
        mod.transform.position = at;
        mod.AddComponent<T>();
        Obj("HandGrab", mod.transform).AddComponent<HandGrabInteractable>();
        Obj("Snap", mod.transform).AddComponent<SnapInteractor>();
    }

    GameObject MakePrint()
    {
        var print = Prefab("PhotoPrint");
        print.AddComponent<NetworkObject>();
        var photo = print.AddComponent<PhotoObject>();
        var facade = print.AddComponent<GrabbabbleFacade>();
        print.AddComponent<CameraEcho>();
        var grab = Obj("Grab", print.transform).AddComponent<GrabInteractable>();
        Set(facade, "grabInteractable", grab);
        // The facade forwards grab and release to PhotoObject.SetHeld with fixed arguments true
        // and false, which CameraEcho later reads through IsHeld.
        facade.OnGrabbed.AddPersistentListener(photo, "SetHeld", true);
        facade.OnReleased.AddPersistentListener(photo, "SetHeld", false);
        var view = Add<View_Photo>("View", print.transform);
        // The same RawImage is stored both as photo.Photo and as the view's photo field.
        photo.Photo = Add<RawImage>("PrintPhoto", view.transform);
        Set(photo, "view_Photo", view);
        Set(photo, "grabbable", grab);
        Set(view, "photo", photo.Photo);
        // Each pair is a View_Photo field and the name of the text object created for it; five
        // texts in all.
        foreach (var (field, textName) in new[] { ("birdName", "PrintBird"), ("behaviour", "PrintBehaviour"), ("rarity", "PrintRarity"), ("date", "PrintDate"), ("lens", "PrintLens") })
        {
            var text = Add<TextMeshProUGUI>(textName, view.transform);
            text.gameObject.AddComponent<ConsoleEcho>();
            Set(view, field, text);
        }
        var stars = Add<StarScoreDisplays>("PrintStars", view.transform);
        // Three star images start disabled, so a fresh print's CameraEcho reports "0 stars" until
        // the display enables some.
        for (int i = 0; i < 3; i++) Add<Image>("Star", stars.transform).enabled = false;
        stars.gameObject.AddComponent<CameraEcho>();
        Set(view, "stars", stars);
        return print;
    }
}

// The renderer's stand-in for the camera items, a line when what the player would see or hear changes: the camera held or
// put down with its feed's render rate and its steadied body and pivot; the zoom slider's value; a print printing, held,
// loose and gone, and its stars; the shutter's click (an animation event of the shutter's Click clip).
public class CameraEcho : MonoBehaviour
{
    /// <summary>
    /// Holds the previous frame's description, including an empty one.
    /// </summary>
    string last;
    /// <summary>
    /// Set as a side effect of Describe and read only in OnDestroy.
    /// </summary>
    bool isPrint;

    /// <summary>
    /// A line is printed only when the description changes to a non-empty value. Because last is
    /// updated even when the value is empty, a change from "held" to "" and back to "held" prints
    /// "held" again.
    /// </summary>
    void LateUpdate()
    {
        var now = Describe();
        if (now != last && now != "") ConsoleInput.Output($"[{name}] {now}");
        last = now;
    }

    /// <summary>
    /// Invoked by the Click clip's "Clicked" animation event on the shutter blades.
    /// </summary>
    void Clicked() => ConsoleInput.Output($"[{name}] click");

    void OnDestroy()
    {
        // Skipped while quitting, so shutting down does not print a "gone" line for every print.
        if (isPrint && !Engine.QuitRequested) ConsoleInput.Output($"[{name}] gone to the album");
    }

    /// <summary>
    /// The checks run in order and the first match wins: Slider, then StarScoreDisplays, then
    /// PhotoObject, then HandheldCamera. Anything else returns "", which LateUpdate does not print.
    /// </summary>
    string Describe()
    {
        if (TryGetComponent<Slider>(out var slider)) return $"zoom {slider.value:0.00}";
        if (TryGetComponent<StarScoreDisplays>(out _))
        {
            int shown = 0;
            // For example, if two of the three star images are enabled, this returns "2 stars".
            foreach (var star in GetComponentsInChildren<Image>()) if (star.enabled) shown++;
            return $"{shown} stars";
        }
        // The assignment inside the condition records whether this is a print. For prints,
        // printing outranks held, held outranks being parented, and an unparented print that is
        // not held is "loose".
        if (isPrint = TryGetComponent<PhotoObject>(out var photo))
            return (bool)Editor.Get(photo, "_isPrinting") ? "printing" : photo.IsHeld() ? "held" : transform.parent != null ? "hangs from the camera" : "loose";
        if (!TryGetComponent<HandheldCamera>(out var cam)) return "";
        var feed = (ThrottledRTCamera)Editor.Get(cam, "slowCameraComponent");
        // For example, a held camera whose feed mode is EveryNFrames with nFrames 3 reads "held,
        // feed every 3 frames". Any other mode reports every frame or off, depending on whether
        // the render camera is enabled.
        string text = (cam.IsGrabbed ? "held" : "not held") + ((ThrottledRTCamera.UpdateMode)Editor.Get(feed, "mode") == ThrottledRTCamera.UpdateMode.EveryNFrames
            ? $", feed every {Editor.Get(feed, "nFrames")} frames" : cam.CameraObject.enabled ? ", feed every frame" : ", feed off");
        // The body starts as a child of the prefab. A null parent means it has been detached, and
        // the report then shows its distance to BodyAnchor to one decimal, for example "body
        // steadied 0.1 m off".
        if (cam.CameraBody.parent == null)
        {
            var anchor = (Transform)Editor.Get(cam.CameraBody.GetComponent<SmoothFollow>(), "_transformToFollow");
            text += $", body steadied {Vector3.Distance(cam.CameraBody.position, anchor.position):0.0} m off";
        }
        if (cam.CameraPivot.parent == null) text += ", pivot steadied";
        return text;
    }
}

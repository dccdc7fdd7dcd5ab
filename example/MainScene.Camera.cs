// The camera item and its lenses: prefabs with their render camera, UI, snap points and grab interactables.
using Fusion;
using Oculus.Interaction;
using Oculus.Interaction.HandGrab;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Editor;

public partial class MainScene
{
    public GameObject CameraPrefab, LensPrefab;

    void BuildCameraItems()
    {
        CameraPrefab = Prefab("HandheldCamera");
        CameraPrefab.AddComponent<NetworkObject>();
        var cam = CameraPrefab.AddComponent<HandheldCamera>();
        var render = Add<Camera>("RenderCamera", CameraPrefab.transform);
        var grab = Obj("Grab", CameraPrefab.transform);
        var grabInteractable = grab.AddComponent<GrabInteractable>();
        var wrapper = grab.AddComponent<PointableUnityEventWrapper>();
        wrapper.WhenSelect.AddPersistentListener(cam, "HandleGrab");
        wrapper.WhenRelease.AddPersistentListener(cam, "HandleRelease");
        var snapPoint = Obj("LensSnapPoint", CameraPrefab.transform);
        var snap = snapPoint.AddComponent<SnapInteractable>();
        var throttled = Obj("Throttled", CameraPrefab.transform).AddComponent<ThrottledRTCamera>();
        Set(throttled, "sourceCamera", render);
        var ui = Obj("CameraUI", CameraPrefab.transform).AddComponent<CameraUI>();
        Set(ui, "m_PhotoText", Add<TextMeshProUGUI>("PhotosLeft", ui.transform));
        Set(ui, "m_LensDisplayText", Add<TextMeshProUGUI>("LensName", ui.transform));
        Set(ui, "zoomAmmount", Add<TextMeshProUGUI>("Zoom", ui.transform));
        Set(ui, "handheldCamera", cam);
        Set(ui, "OfflineObjects", new GameObject[0]);
        Set(cam, "m_RenderCamera", render);
        Set(cam, "cameraFeedDisplayImage", Add<RawImage>("Feed", CameraPrefab.transform));
        Set(cam, "grabEventWrapper", wrapper);
        Set(cam, "grabInteractable", grabInteractable);
        Set(cam, "snapInteractable", snap);
        Set(cam, "lensAttachmentPoint", snap);
        Set(cam, "slowCameraComponent", throttled);
        Set(cam, "m_ScoringParameterData", Scoring);
        Set(cam, "m_PhotoPrintPoint", Obj("PrintPoint", CameraPrefab.transform).transform);
        Set(cam, "inputActionRef_Zoom", Action("Zoom"));
        Set(cam, "inputActionRef_CameraClickDirect", Action("Shutter"));
        Set(cam, "inputActionRef_CameraClickAxis", Action("ShutterAxis"));
        Set(cam, "m_MaxZoom", 1f);
        Set(cam, "m_MinZoom", 0f);
        Set(cam, "ColliderOverlaps", new Collider[0]);

        var kit = Asset<LensModifierDataObject>("Kit Lens Data", ("cameraModifierData", new LensModifierData { DebugDisplayName = "Kit Lens", fieldOfView = 40, MinZoom = 0, MaxZoom = 1, MaxDistance = 30, lODDatas = new CameraRenderTextureLODData[0] }));
        Set(kit.cameraModifierData, "_displayName", "Kit Lens");
        LensPrefab = MakeLens("KitLens", kit, "lens_kit");

        CameraItem = Asset<UnlockableItem>("Camera", ("itemID", "camera"), ("DisplayName", "Camera"), ("GameplayTarget", CameraPrefab), ("unlockableItemClass", UnlockableItemClass.Camera));
        FirstLens = Asset<UnlockableItem>("Kit Lens", ("itemID", "lens_kit"), ("DisplayName", "Kit Lens"), ("GameplayTarget", LensPrefab), ("unlockableItemClass", UnlockableItemClass.Lens));
        Items.Add(CameraItem);
        Items.Add(FirstLens);
    }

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
}

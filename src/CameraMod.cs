/*
 * Serves as the base for camera parts that snap onto a HandheldCamera through a SnapInteractor
 * found in the part's children. Snap state changes drive OnAttach and OnDetach, and subclasses
 * override these to apply their effect. ForceAttach and ForceDetach push the interactor with
 * compute overrides instead of waiting for a hand. LensModifierData and CameraRenderTextureLODData
 * are plain serialized lens settings.
 */
using DG.Tweening;
using Oculus.Interaction;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class CameraDataModifier : ScriptableObject { }

[Serializable]
public class LensModifierData
{
    [SerializeField]
    private string localzationKey;
    public string DebugDisplayName;
    [SerializeField]
    private string _displayName = "";

    public float fieldOfView = 30f;
    public float cameraDistance;
    [Tooltip("Value at min Zoom")]
    public float minCubeSize = .3f;
    [Tooltip("Value at MAX Zoom")]
    public float maxCubeSize = .1f;

    public float MinZoom;
    public float MaxZoom;

    [Tooltip("After how much distance will the camera no longer award score")]
    public float MaxDistance = 100;

    /// <summary>
    /// Each entry pairs a render texture size with the distance band it covers.
    /// </summary>
    public CameraRenderTextureLODData[] lODDatas;
}

[Serializable]
public class CameraRenderTextureLODData
{
    public Vector2Int textureSize;
    public float minDistance;
    public float maxDistance;
}

public class CameraMod : MonoBehaviour
{
    protected SnapInteractor interactor;
    protected SnapInteractable cachedInteractable;
    private SnapInteractable _forcedTarget;

    public string unlockableItemID;

    public bool IsSelected => interactor && interactor.HasSelectedInteractable;

    public SnapInteractable Selected
    {
        get {
            if (!interactor) return null;
            return interactor.SelectedInteractable;
        }
    }

    [SerializeField]
    private bool _isEquipped;
    public bool IsEquipped => _isEquipped;
    protected HandheldCamera cameraRef;

    public void SetReference(HandheldCamera cameraRef)
    {
        this.cameraRef = cameraRef;
    }

    protected virtual void Awake()
    {
        // The interactor is looked up only once, here. Awake runs before OnEnable, so OnEnable's
        // subscription works only if the interactor already exists in the children at this point.
        interactor = GetComponentInChildren<SnapInteractor>();
    }
    private void OnEnable()
    {
        if (interactor)
        {
            interactor.WhenStateChanged += HandleOVRGrabbableStateChange;
        }
    }

    private void OnDisable()
    {
        if (interactor)
        {
            interactor.WhenStateChanged -= HandleOVRGrabbableStateChange;
        }
    }

    /// <summary>
    /// Makes the interactor select the SnapInteractable under snapPoint on its next update. Stale
    /// overrides are cleared first, then the candidate is pinned to the target and selection is
    /// always allowed. The coroutine removes these overrides once the selection happens.
    /// </summary>
    public void ForceAttach(Transform snapPoint)
    {
        if (!interactor || !snapPoint) return;

        // The search covers snapPoint itself and its inactive children.
        var target = snapPoint.GetComponentInChildren<SnapInteractable>(true)
                     ?? snapPoint.GetComponent<SnapInteractable>(); // fallback
        if (!target)
        {
            Debug.LogError("No SnapInteractable at snapPoint.");
            return;
        }

        _forcedTarget = target;
        interactor.ClearComputeShouldUnselectOverride();
        interactor.ClearComputeCandidateOverride();
        interactor.ClearComputeShouldSelectOverride();
        interactor.SetComputeCandidateOverride(() => _forcedTarget, false);
        interactor.SetComputeShouldSelectOverride(() => true, false);
        StartCoroutine(ClearAttachOverridesWhenSelected());
    }

    /// <summary>
    /// Asks the interactor to drop its current selection. With nothing selected, it only clears a
    /// leftover unselect override so that override cannot eject the next attach.
    /// </summary>
    public void ForceDetach()
    {
        if (!interactor) return;
        if (!interactor.HasSelectedInteractable)
        {
            interactor.ClearComputeShouldUnselectOverride();
            return; // not holding anything; nothing to do
        }
        // The candidate and select overrides are cleared so a pending ForceAttach does not
        // reselect straight away.
        interactor.ClearComputeCandidateOverride();
        interactor.ClearComputeShouldSelectOverride();
        // The interactor unselects on its next update and then clears this override; the next
        // attach clears it too.
        interactor.SetComputeShouldUnselectOverride(() => true, /*mustPrioritize:*/ true);
    }

    /// <summary>
    /// Waits up to 0.25 seconds of frame time for the forced selection. Whether the selection lands
    /// or the wait times out, the overrides are removed so normal hand snapping resumes. Example:
    /// at 60 fps the wait is about 15 frames.
    /// </summary>
    private IEnumerator ClearAttachOverridesWhenSelected()
    {
        float t = .25f;
        while (t > 0f)
        {
            if (interactor && interactor.SelectedInteractable == _forcedTarget)
                break;
            t -= Time.deltaTime;
            yield return null;
        }
        if (interactor)
        {
            interactor.ClearComputeCandidateOverride();
            interactor.ClearComputeShouldSelectOverride();
        }
    }

    /// <summary>
    /// Only a direct change from Hover to Select counts as attaching, and only Select to Hover
    /// counts as detaching. The camera is taken from the root of the snapped interactable's
    /// hierarchy, so OnAttach is skipped if that root has no HandheldCamera.
    /// </summary>
    protected void HandleOVRGrabbableStateChange(InteractorStateChangeArgs args)
    {
        var state = args.NewState;


        switch (state)
        {
            case InteractorState.Select:
                if (args.PreviousState == InteractorState.Hover)
                { 
                    cachedInteractable = interactor.Interactable;
                    if (cachedInteractable)
                    {
                        
                        SetReference(cachedInteractable.transform.root.GetComponent<HandheldCamera>());

                        if (cameraRef)
                        {
                            OnAttach(cameraRef);
                        }

                    }                    
                }
                break;

            case InteractorState.Hover:
                if (args.PreviousState != InteractorState.Normal)
                { 
                    if (args.PreviousState == InteractorState.Select)
                    {
                        // Null is passed here; subclasses keep their own camera reference to use
                        // when detaching.
                        OnDetach(null);
                    }
                }
                break;
            default:
                //Do Nothing
                break;
        }
 
    }
    public virtual void OnAttach(HandheldCamera cameraRef)
    {
        _isEquipped = true;
        Debug.Log($"Attached componet " + transform.name, this);
    }

    public virtual void OnDetach(HandheldCamera cameraRef)
    {
        _isEquipped = false;

        Debug.Log($"Detached componet " + transform.name, this);
    }
}

/*
 * Runs a handheld photo camera for a networked bird-photography game. It reads zoom and shutter
 * input from the owning player's PlayerInput, tracks grab state from interaction events, and
 * renders the lens view into a RenderTexture sized by the equipped lens. Each frame, Update
 * rebuilds ColliderOverlaps with the colliders inside the render camera's frustum. A shutter press
 * that passes the hold, blackout, cooldown and state-authority checks starts TakePictureRoutine,
 * which copies the displayed part of the feed, spawns a networked photo and sends an RPC to print
 * it, then scores the main bird and saves the PhotoData. Lens changes go through ApplyLensUpgrade,
 * which toggles the blackout, rebuilds or frees the render texture and reapplies zoom through an
 * optional CameraZoomBehaviour.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.InputSystem;
using UnityEngine;
using UnityEngine.Events;
using Fusion;
using Oculus.Interaction;
using System;
using System.Runtime.CompilerServices;
using Meta.XR.MultiplayerBlocks.Fusion;
using Unity.Profiling;
using UnityEngine.UI;
using UnityEngine.XR;
using Random = UnityEngine.Random;

/// <summary>
/// Selecting any child of this object in the Unity scene view selects this object instead.
/// </summary>
[SelectionBase]
public class HandheldCamera : PhotoCamera
{
    [Space]
    [Header("Camera Input")]
    [SerializeField]
    private InputActionReference inputActionRef_Zoom;

    /// <summary>
    /// Resolved by name from the owner's PlayerInput in HandleSubscribeToInput, not taken from the
    /// serialized reference, so it stays null until a player owner is set.
    /// </summary>
    private InputAction action_Zoom;

    [SerializeField]
    private InputActionReference inputActionRef_CameraClickAxis;

    [SerializeField]
    private InputActionReference inputActionRef_CameraClickDirect;

    /// <summary>
    /// Resolved by name from the owner's PlayerInput, like action_Zoom, so it stays null until a
    /// player owner is set.
    /// </summary>
    private InputAction action_Click_Direct;


    // Feedback events 
    [Header("Feedback Events")]
    public UnityEvent<int> OnPhotoTaken;

    /// <summary>
    /// Raised by BlackOut with the new blocked flag.
    /// </summary>
    public UnityEvent<bool> OnBlackout;

    /// <summary>
    /// Raised by ApplyLensUpgrade with the new lens, which is null when the lens is removed.
    /// </summary>
    public UnityEvent<LensModifierData> OnNewLensEquipped;

    /// <summary>
    /// Raised on enable, when a picture is taken and after RefillPhotos, so listeners can reread
    /// the photo counts.
    /// </summary>
    public UnityEvent OnCameraDataUpdated;

    /// <summary>
    /// OnZoomIn and OnZoomOut fire only when zooming starts, and OnZoomEnded fires when it stops;
    /// HandleZoomInput decides which.
    /// </summary>
    public UnityEvent OnZoomIn;
    public UnityEvent OnZoomOut;
    public UnityEvent OnZoomEnded;
    
    [Space]
    [SerializeField]
    private Vector2 _zoomInput;
    private bool isZooming;  // This flag tracks if input is being actively provided
    /// <summary>
    /// Copy of isZooming taken in LateUpdate, so HandleZoomInput compares against the previous
    /// frame's state to detect starts and stops.
    /// </summary>
    private bool wasZooming;
    private float currentZoomValue;   // The current zoomed in value 
    /// <summary>
    /// Zoom percent left by the last zoom callback; it is compared with the new percent to choose
    /// between OnZoomIn and OnZoomOut.
    /// </summary>
    private float previousZoomValue;

    [Space] [Header("Default Values")]
    
    [SerializeField]
    private float m_ChangeInZoomDist;
    /// <summary>
    /// Overwritten from the lens or from the default lens data in ApplyLensUpgrade.
    /// </summary>
    [SerializeField]
    private float m_MaxZoom;
    [SerializeField]
    private float m_MinZoom;

    [SerializeField]
    private bool _isGrabbed;

    [SerializeField]
    private bool _isBlocked;

    /// <summary>
    /// Set by LockShutter and cleared by Update once shutterLockTimer reaches zero; while it is
    /// set, shutter input is ignored.
    /// </summary>
    private bool isShutterLocked = false;
    private float shutterLockTimer = 0f;
    
    [SerializeField]
    private float _currentZoomPercent = 0.5f; // in a range of 0 to 1f 

    [SerializeField]
    private float _zoomSpeed = 1f;

    /// <summary>
    /// When true, shutter input is ignored unless _isGrabbed is set.
    /// </summary>
    [SerializeField] private bool OnlyAllowPicsIfHeld = true;
    
    [SerializeField]
    private float shutterCooldown = 1f; // seconds

    [SerializeField]
    private LensModifierData defaultLensData;

    [SerializeField]
    private float currentShutterValue;

    /// <summary>
    /// Optional zoom strategy set through ApplyZoomInterface; ApplyZoom does nothing while it is
    /// null.
    /// </summary>
    private CameraZoomBehaviour cameraZoomController;
    /// <summary>
    /// Created per lens in CreateRenderTexture. TakePictureRoutine reads its pixels, so a picture
    /// depends on a lens having built it.
    /// </summary>
    public RenderTexture currentRenderTexture;
    
    /// <summary>
    /// Depth buffer bits passed to the RenderTexture constructor.
    /// </summary>
    [SerializeField]
    private int _renderTextureDepthValue = 16;

    [SerializeField]
    private GameObject m_PhotoObjectPrefab;

    [SerializeField]
    public Transform m_PhotoPrintPoint;

    [Space]
    [Header("Texture Options")]
    [SerializeField]
    private TextureFormat textureFormat;

    [SerializeField]
    private UnityEngine.Experimental.Rendering.GraphicsFormat renderTextureFormat;

    [Tooltip("Set to lower than 1 to send a proportionaly lower resolution picture relatively to the local capture")]
    [SerializeField] 
    private float streamRatio = 1f;

    private RenderTexture cameraCopyRenderTexture;
    
    [SerializeField]
    private ScoringParameterData m_ScoringParameterData;

    /// <summary>
    /// Layers skipped by the occlusion raycast in CheckBirdsInFrame.
    /// </summary>
    public LayerMask mMaskToHide;
    
    [Header("Grabbing")]
    private PlayerInventory playerOwner;
    
    [SerializeField]
    private PointableUnityEventWrapper grabEventWrapper;
    
    /// <summary>
    /// HandleRelease counts this interactable's remaining interactors, so the camera stays held
    /// while another hand still grips it.
    /// </summary>
    [SerializeField]
    private GrabInteractable grabInteractable;

    [SerializeField]
    private SnapInteractable snapInteractable;

    // Photos created by this camera
    private PhotoObject currentAttachedPhoto;
    
    // Variablew Physics
    [Header("Photo camera accuracy")]
    [SerializeField]
    public LayerMask birdsAndZoomInteraction;
    
    /// <summary>
    /// Frame intervals passed to ThrottledRTCamera.SetEveryNFrames: framerateWhenHeld applies while
    /// grabbed and framerateWhenNotHeld otherwise.
    /// </summary>
    [Header("Camera throtling")]
    [SerializeField]
    private int framerateWhenHeld = 2;

    [SerializeField]
    private int framerateWhenNotHeld = 8;
    
    [SerializeField]
    private ThrottledRTCamera slowCameraComponent;

    /// <summary>
    /// Rebuilt in each Update with the colliders on birdsAndZoomInteraction whose bounds touch the
    /// frustum; CheckBirdsInFrameBox reads it when the shutter fires.
    /// </summary>
    [SerializeField]
    public Collider[] ColliderOverlaps;

    /// <summary>
    /// Reused buffer, so Update allocates only the final array and not a new list each frame.
    /// </summary>
    private readonly List<Collider> _visibleColliders = new List<Collider>(32);

    [Header("Attachment pints")]
    [SerializeField]
    private SnapInteractable lensAttachmentPoint;

    [SerializeField]
    private LensModifierData currentModifierData; 
    
    public float ZoomPercent => _currentZoomPercent;
    public bool IsGrabbed => _isGrabbed;
    public float CurrentShutterValue => currentShutterValue;

    // Debug 
    private static readonly ProfilerMarker marker_Values = new ProfilerMarker(ProfilerCategory.Scripts, "HandheldCamera.CheckValues");
    private static readonly ProfilerMarker marker_TakePicture = new ProfilerMarker(ProfilerCategory.Scripts, "HandheldCamera.TakePicture");
    private static readonly ProfilerMarker marker_SavePicture = new ProfilerMarker(ProfilerCategory.Scripts, "HandheldCamera.SavePicture");
    private static readonly ProfilerMarker marker_ScoreCalc = new ProfilerMarker(ProfilerCategory.Scripts, "HandheldCamera.Score");
    private static readonly ProfilerMarker marker_TransmitPicture = new ProfilerMarker(ProfilerCategory.Scripts, "HandheldCamera.Transmit");

    private static readonly ProfilerMarker marker_PhotoInit = new ProfilerMarker(ProfilerCategory.Scripts, "HandheldCamera.PhotoInit");
    private static readonly ProfilerMarker marker_HandlePhotoTaken = new ProfilerMarker(ProfilerCategory.Scripts, "HandheldCamera.HandlePhotoTaken");
    private static readonly ProfilerMarker marker_InventorySave = new ProfilerMarker(ProfilerCategory.Scripts, "HandheldCamera.InventorySave");
    /// <summary>
    /// Enables the serialized actions and builds a default lens from the render camera's starting
    /// field of view, which is restored when a lens is removed. It also makes sure the events
    /// invoked later are not null.
    /// </summary>
    protected void Awake()
    {
        inputActionRef_Zoom?.action.Enable();
        inputActionRef_CameraClickDirect?.action.Enable();
        inputActionRef_CameraClickAxis?.action.Enable();

        // Replaces any default lens assigned in the inspector.
        defaultLensData = new LensModifierData();
        defaultLensData.fieldOfView = m_RenderCamera.fieldOfView;

        OnNewLensEquipped ??= new UnityEvent<LensModifierData>();
        OnBlackout ??= new UnityEvent<bool>();
        OnPhotoTaken ??= new UnityEvent<int>();

        // Overrides the inspector references with the first matching component found among the
        // children.
        snapInteractable = GetComponentInChildren<SnapInteractable>();
        slowCameraComponent = GetComponentInChildren<ThrottledRTCamera>();
    }

    // Start is called before the first frame update
    void Start()
    {
        // The camera starts blacked out; ApplyLensUpgrade clears the blackout once it is given a
        // lens.
        BlackOut(true);
        // Online status shows whether this client has state authority over the camera.
        GetComponentInChildren<CameraUI>().SetOnlineStatus(HasStateAuthority);
    }

    private void OnEnable()
    {
        OnCameraDataUpdated.Invoke();
        
        HandleSubscribeToInput(true);
    }

    private void OnDisable() {
        HandleSubscribeToInput(false);
    }

    /// <summary>
    /// Called when a player takes ownership. Resubscribing now can find the owner's PlayerInput
    /// actions, which the OnEnable subscription could not reach without an owner.
    /// </summary>
    public void SetPlayerReference(PlayerInventory inventory)
    {
        playerOwner = inventory;
        HandleSubscribeToInput(true);
    }
    
    /// <summary>
    /// Marks the camera held even while blacked out, but raises the render rate only when it is not
    /// blocked.
    /// </summary>
    public void HandleGrab(PointerEvent arg0)
    {
        SetHeld(true);
        if (_isBlocked) return;
        
        slowCameraComponent.SetEveryNFrames(framerateWhenHeld);
    }
    
    private void HandleRelease(PointerEvent arg0)
    {
        // With two hands on the camera, releasing one leaves an interactor behind, so the camera
        // stays held.
        if (grabInteractable.Interactors.Count == 0)
        {   
            SetHeld(false);
        }

        if (_isBlocked) return;
        
        // The rate follows the resulting grab state, because one release may not end the grab.
        slowCameraComponent.SetEveryNFrames(_isGrabbed ? framerateWhenHeld : framerateWhenNotHeld);
    }


    void Update()
    {
        // Counts the cooldown down by frame time; for example, a 1 s cooldown at 72 fps clears
        // after about 72 frames.
        if (isShutterLocked)
        {
            shutterLockTimer -= Time.deltaTime;
            if (shutterLockTimer <= 0f)
            {
                isShutterLocked = false;
            }
        }
        
        // Without a lens no list is built, so ColliderOverlaps keeps its last contents while
        // blacked out.
        if (m_RenderCamera == null || currentModifierData == null) return;

        // The sphere query uses the largest float radius, so in practice only the layer mask
        // limits the candidates and the frustum test below does the filtering.
        float detectionRadius = float.MaxValue; // adjust as needed (larger than maxDistance)
        Collider[] nearby = Physics.OverlapSphere(m_RenderCamera.transform.position, detectionRadius, birdsAndZoomInteraction);

        // Frustum planes
        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(m_RenderCamera);

        // Clear old visible list
        _visibleColliders.Clear();
        
        for (int i = 0; i < nearby.Length; i++)
        {
            Collider col = nearby[i];
            // Guards against null entries before bounds are read.
            if (col == null) continue;
            
            // Check frustum
            if (GeometryUtility.TestPlanesAABB(planes, col.bounds))
            {
                _visibleColliders.Add(col);
            }
        }

        // Publishes a fresh array, so callers holding the previous one are unaffected by the next
        // Clear.
        ColliderOverlaps = _visibleColliders.ToArray();
    }

    private void LateUpdate()
    {
        // Runs after Update each frame and stores this frame's zoom state for the next comparison
        // in HandleZoomInput.
        wasZooming = isZooming;
    }

    /// <summary>
    /// Builds the lens render target and wires it to both the render camera and the on-screen feed.
    /// Its size comes from the lens's first LOD entry, or is 1024x1024 when there is no lens or no
    /// LOD data.
    /// </summary>
    public void CreateRenderTexture()
    {
        // Frees the previous texture first, so swapping lenses does not keep the old one alive.
        if (currentRenderTexture)
        {
            DestroyRenderTexture();
        }

        var textureSize = new Vector2Int(1024, 1024);

        if (currentModifierData != null && currentModifierData.lODDatas.Length > 0)
        {
            textureSize = currentModifierData.lODDatas[0].textureSize;
        }
        
        currentRenderTexture = new RenderTexture(textureSize.x, textureSize.y, _renderTextureDepthValue);
        // The format is set before Create, which allocates the texture with it.
        currentRenderTexture.graphicsFormat = renderTextureFormat;
        currentRenderTexture.Create();
        CameraObject.targetTexture = currentRenderTexture;
        CameraObject.enabled = true;
        cameraFeedDisplayImage.texture = currentRenderTexture;
    }

    public void DestroyRenderTexture()
    {
        // Detaches the texture from camera and display, turns the camera off and frees the texture.
        if (currentRenderTexture)
        {
            cameraFeedDisplayImage.texture = null;
            CameraObject.targetTexture = null;
            CameraObject.enabled = false;
            Destroy(currentRenderTexture);
        }
    }

    /// <summary>
    /// Starts the coroutine and returns at once; the photo is spawned, scored and saved over the
    /// following frames.
    /// </summary>
    public void TakePicture()
    {
        StartCoroutine(TakePictureRoutine());
    }

    private IEnumerator TakePictureRoutine()
    {
        OnPhotoTaken.Invoke(GetRemainingPhotos());
        
        OnCameraDataUpdated.Invoke();
        
        // ReadPixels reads from the active render texture, so this has to be set before it.
        RenderTexture.active = currentRenderTexture;
        
        
        // Copies only the part of the feed shown in the display, using its uvRect; for example, a
        // rect of (0.25, 0.25, 0.5, 0.5) on a 1024 texture gives a 512x512 copy starting at pixel
        // 256,256.
        mTexture = new Texture2D(Mathf.RoundToInt(DisplayTextureImage.uvRect.width * currentRenderTexture.width),
            Mathf.RoundToInt(DisplayTextureImage.uvRect.height * currentRenderTexture.height));
        mTexture.ReadPixels(new Rect(DisplayTextureImage.uvRect.x * currentRenderTexture.width,
                DisplayTextureImage.uvRect.y * currentRenderTexture.height,
                DisplayTextureImage.uvRect.width * currentRenderTexture.width,
                DisplayTextureImage.uvRect.height * currentRenderTexture.height),
            0,
            0);
        // Apply uploads the read pixels, so the texture can be transmitted and displayed.
        mTexture.Apply();

        // The previous print still hanging at the print point is detached and sent to the album
        // before the new one spawns.
        if (currentAttachedPhoto != null)
        {
            currentAttachedPhoto.transform.parent = null;
            currentAttachedPhoto.GoToAlbum();
            currentAttachedPhoto = null;
        }

        // Spawns through the Fusion runner with input authority given to the local player.
        var photoObjectSpawnOp = Runner.SpawnAsync(
            m_PhotoObjectPrefab,
            m_PhotoPrintPoint.position,
            m_PhotoPrintPoint.rotation,
            Runner.LocalPlayer);
        
        // Waits one frame at a time while the spawn is still queued.
        while (photoObjectSpawnOp.IsQueued)
            yield return null;

        var spawnedObject = photoObjectSpawnOp.Object;
        var photoObject = spawnedObject.GetComponentInChildren<PhotoObject>();
        
        if (currentAttachedPhoto != null)
        {
            currentAttachedPhoto.transform.parent = null;
        }
        currentAttachedPhoto = photoObject;
        
        yield return null;

        SetCameraPictureTexture(photoObject, mTexture);
        
        yield return null; // to make sure the texture is synched before we call to print it remotely

        using (marker_TransmitPicture.Auto())
        {
            // Network ids are passed because object references cannot cross the RPC; each client
            // resolves them in RpcPrintPicture.
            RpcPrintPicture(spawnedObject.Id,
                gameObject.GetComponent<NetworkObject>().Id);
        }

        yield return null; // to make sure the texture is synched before we initialize the ui

        PhotoData photoData = new PhotoData();
        
        PhotoScore photoScore = new PhotoScore();
        photoData.PhotoScore = photoScore;

        photoData.PhotoTexture = mTexture;
        // Invariant culture keeps the month/day/year string the same on every device locale.
        photoData.Date_Taken = DateTime.Now.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
        // Records the lens's first LOD texture size, the same entry CreateRenderTexture uses for
        // the render target.
        photoData.PhotoWidth = currentModifierData.lODDatas[0].textureSize.x;
        photoData.PhotoHeight= currentModifierData.lODDatas[0].textureSize.y;
        photoData.LensModifierData = currentModifierData;
        photoData.ID_Lens = currentModifierData.DebugDisplayName;

        // Uses the frustum list from the latest Update rather than a fresh query when the shutter
        // fires.
        var birdsInFrame = CheckBirdsInFrameBox();

        foreach (var bird in birdsInFrame)
        {
            photoData.Birds.Add(bird.BirdDefinition);
        }
        
        // Check main bird and related info
        var mainBirdFound = FindMainBird(out var mainBird, out var behavior, out var distance, birdsInFrame);

        // Score calculations
        if (mainBirdFound)
        {
            // EvaluatePhotoScore reorders birdsInFrame, but the Birds list was already filled
            // above.
            EvaluatePhotoScore(photoScore, mainBird, birdsInFrame);
            photoData.MainBird = mainBird;
            photoData.MainBirdID = mainBird.BirdDefinition.itemID;
            photoData.MainBirdBehavior = behavior;
            photoData.Birds.Add(mainBird.BirdDefinition);
            photoData.Stars = ScoreManager.Instance.GetStarsForScore(photoScore);
            photoData.DistanceMultiplier = photoScore.MainBirdScore.DistanceMultiplier;
        }
        else
        {
            // With no bird in frame the photo is still saved, with zero stars and a zero
            // multiplier.
            photoData.Stars = 0;
            photoData.DistanceMultiplier = 0f;
        }
        
        yield return null;
        
        // New Bird 
        bool isNewBird = photoData.MainBird != null && photoData.PhotoScore.MainBirdScore.DistanceMultiplier > 0 && !PlayerDataManager.Instance.GetLocalPlayer().KnowsThisBird(photoData.MainBird.BirdDefinition);
        // A bird counts as new only if the main bird was within lens range (a multiplier above 0,
        // so "Too far" shots are excluded) and the local player does not know it yet.
        if (isNewBird)
        {
            var notificationData = new NotificationData()
            {
                Message = "New Bird Discovered",
                NotificationType = NotificationType.NewBird,
                Duration = 3,
                BirdRarity = photoData.GetMainBirdRarity(),
                NotificationSource = NotificationSource.camera,
                
            };
            NotificationSystem.Show(notificationData);
        }
        
        // Saved before the photo object is initialized and before the broadcast.
        SaveManager.Instance.SavePhoto(photoData);
        PlayerDataManager.Instance.GetLocalPlayer().HandleNewPhoto(photoData);
        
        yield return null;
        photoObject.Init(photoData);

        yield return null;
        // The broadcast comes last, after the save and the photo object setup.
        PlayerDataManager.Instance.GetLocalPlayer().GetComponent<PlayerCallbackManager>().BroadcastPhotoTaken(photoData);
    }

    /// <summary>
    /// Sends every unheld photo in the scene to the album, whichever camera printed it.
    /// </summary>
    public void CleanupPhotos()
    {
        foreach (var photo in FindObjectsByType<PhotoObject>(FindObjectsSortMode.None))
        {
            if (!photo.IsHeld())
            {
                photo.GoToAlbum();
            }
        }
    }

    /// <summary>
    /// Older check: it takes the bird list from the spawn manager and keeps a bird if the first
    /// raycast hit is the bird itself or nothing at all. The kept bird must then have its collider
    /// bounds inside the frustum.
    /// </summary>
    [Obsolete]
    public List<GameplayBird> CheckBirdsInFrame()
    {
        List<GameplayBird> birdSpawned = BirdSpawnManager.Instance.GetBirdsInScene();
        List<GameplayBird> birdsInPicture = new List<GameplayBird>();
        
        // Calculate the camera's frustum planes
        Plane[] frustumPlanes = GeometryUtility.CalculateFrustumPlanes(m_RenderCamera);

        foreach (var bird in birdSpawned)
        {
            RaycastHit hit;

            // Step 1 Check is the bird is occluded using a RayCast
            Vector3 dir = (bird.transform.position - m_RenderCamera.transform.position);
            float distance = dir.magnitude;

            // ~mMaskToHide casts against every layer except the hidden ones.
            if (Physics.Raycast(m_RenderCamera.transform.position, dir.normalized, out hit, distance, ~mMaskToHide))
            {
                Debug.DrawLine(m_RenderCamera.transform.position, hit.point, Color.red, 30f);
                Debug.Log($"[{GetType()}] Hit {hit.transform.name}", hit.transform);
                if (hit.collider.gameObject != bird.gameObject)
                {
                    continue;
                }
            }
            
            // Step 2 check is within cameraFrustrum
            if (GeometryUtility.TestPlanesAABB(frustumPlanes, bird.GetComponent<Collider>().bounds))
            {
                birdsInPicture.Add(bird);
            }
        }
        
        return birdsInPicture;

    }
    /// <summary>
    /// Filters the frustum list from Update down to the objects that carry GameplayBird; the result
    /// may be empty.
    /// </summary>
    public List<GameplayBird> CheckBirdsInFrameBox()
    {
        var birdsInPicture = new List<GameplayBird>();

        foreach (var col in ColliderOverlaps)
        {
            if (col.gameObject.TryGetComponent(out GameplayBird bird))
            {
                birdsInPicture.Add(bird);
            }
        }
        
        return birdsInPicture;
    }
    
    /// <summary>
    /// Picks the bird closest to the render camera; for example, birds at 4 m and 9 m give the 4 m
    /// one. A single bird is taken without measuring, and with no birds it returns false with a
    /// null bird.
    /// </summary>
    private bool FindMainBird(out GameplayBird gameplayBird, out BirdBehaviorType birdBehaviorType, out float distance, List<GameplayBird> birdsInFrame)
    {
        gameplayBird = null;
        birdBehaviorType = BirdBehaviorType.Other;
        var closestDistance = float.MaxValue;
        distance = closestDistance;
        
        if (birdsInFrame.Count == 0)
        {
            return false;   
        }
        
        if (birdsInFrame.Count == 1)
        {
            gameplayBird = birdsInFrame[0];
            birdBehaviorType = gameplayBird.CurrentBirdBehaviorType;
            return true;
        }

        foreach (var bird in birdsInFrame)
        {
            var d = Vector3.Distance(m_RenderCamera.transform.position, bird.transform.position);
            // Strict less-than keeps the first of equally distant birds.
            if (d < closestDistance)
            {
                closestDistance = d;
                gameplayBird = bird;
                birdBehaviorType = gameplayBird.CurrentBirdBehaviorType;
            }
        }

        return true;
    }
    
    /// <summary>
    /// Builds one BirdScore per framed bird, and only the main bird gets a distance multiplier. It
    /// reorders the caller's list.
    /// </summary>
    protected void EvaluatePhotoScore(PhotoScore photoScore, GameplayBird mainBird, List<GameplayBird> birdsInFrame)
    {
        // Record the number of birds
        photoScore.NumBirds = birdsInFrame.Count;
        // Every bird's total is 0, so the score added last becomes PhotoScore's main: the main bird goes last.
        birdsInFrame.Remove(mainBird);
        birdsInFrame.Add(mainBird);
        
        // for each bird in the picture 
        foreach (var bird in birdsInFrame)
        {
            // create camera score data 
            BirdScore birdScore = new BirdScore();
            
            birdScore.Bird = bird.BirdDefinition;
            birdScore.BirdBehavior = bird.TargetBehaviour;
            
            if (mainBird == bird)
            {
                // Beyond the lens MaxDistance the main bird's multiplier is 0 and a "Too far"
                // notice is shown; for example, a MaxDistance of 20 with the bird at 25 m gives 0.
                if (Vector3.Distance(mainBird.transform.position, m_RenderCamera.transform.position) > currentModifierData.MaxDistance)
                {
                    birdScore.DistanceMultiplier = 0f;
                    
                    var notificationData = new NotificationData()
                    {
                        Message = "Too far",
                        NotificationType = NotificationType.TooFar,
                        Duration = 2,
                        NotificationSource = NotificationSource.camera
                    };
                    
                   NotificationSystem.Show(notificationData);
                }
                else
                {
                    birdScore.DistanceMultiplier = 1f;
                }
            }
            
            // add the direction score
            birdScore.Direction = ScoreManager.Instance.GradeDirection(m_RenderCamera, bird);

            // add the viewport distance score
            birdScore.DistFromCenter = ScoreManager.Instance.GradeViewportDistance(m_RenderCamera, bird);

            // add the point visibility score
            int numPointsInView = 0;
            int numPoints = bird.BorderPoints.Length;
            // Counts the border points that lie inside the frustum and have a clear line to the
            // bird, with the HideFromPhotos layer excluded from the raycast.
            foreach (Transform borderPoint in bird.BorderPoints)
            {
                // check the point is within the camera frustum
                Plane[] frustumPlanes = GeometryUtility.CalculateFrustumPlanes(m_RenderCamera);

                // A zero-size bounds at the point turns the AABB test into a point-in-frustum
                // test.
                var bounds = new Bounds(borderPoint.position, Vector3.zero);
                
                if (GeometryUtility.TestPlanesAABB(frustumPlanes, bounds))
                {
                    // make sure it's not blocked by the terrain with a raycast
                    var mask = LayerMask.GetMask("HideFromPhotos");
                    Vector3 dir = borderPoint.position - m_RenderCamera.transform.position;
                    float distance = dir.magnitude;

                    // A point counts only when the first collider hit is the bird itself.
                    if (Physics.Raycast(m_RenderCamera.transform.position, dir.normalized, out var hit, distance, ~mask))
                    {
                        if (hit.collider.gameObject == bird.gameObject)
                        {
                            numPointsInView++;
                        }
                    }
                }
            }
            
            birdScore.NumPointsInFrameScore = 1;   // means bird in frame.

            // The total is computed before the score is handed to PhotoScore.
            birdScore.CalculateTotalScore();
            
            photoScore.AddBirdScore(birdScore);
        }
    }
    
    private void SetCameraPictureTexture(PhotoObject cameraPicture, Texture texture)
    {

        Debug.Log($"[{GetType()}] Transmit Texture data", this);
        cameraPicture.TransmitTextureData(texture as Texture2D);
    }
    
    // Code Below is for the multi player interface

    [Rpc(RpcSources.All, RpcTargets.All)]
    protected void RpcPrintPicture(NetworkId photoObjectId, NetworkId cameraId)
    {
        // Runs on every client: it resolves both objects by id and parents the photo to that
        // camera's print point, so each client shows the photo printing from the right camera.
        NetworkObject photoObject = Runner.FindObject(photoObjectId);
        NetworkObject camera = Runner.FindObject(cameraId);
        photoObject.transform.parent = camera.GetComponent<HandheldCamera>().m_PhotoPrintPoint;

        photoObject.GetComponent<PhotoObject>().PhotoPrintAnimate();
    }
    
    /// <summary>
    /// Connects or disconnects the grab events and the owner's click and zoom actions. The actions
    /// are looked up by the serialized references' names in the owner's own action asset.
    /// </summary>
    public void HandleSubscribeToInput(bool value)
    {
        if (value)
        {
            // Whatever was bound before is unbound first, so each handler is bound once.
            HandleSubscribeToInput(false);
            // Without an owner, only the grab listeners are attached.
            if (playerOwner)
            {
                var input = playerOwner.GetComponent<PlayerInput>();
                action_Click_Direct = input.actions.FindAction(inputActionRef_CameraClickDirect.name);
                action_Click_Direct.Enable();
                action_Click_Direct.performed += HandleTakePictureInput;
                
                action_Zoom = input.actions.FindAction(inputActionRef_Zoom.name);
                action_Zoom.Enable();
                action_Zoom.performed += HandleZoomInput;
                
            }
            
            grabEventWrapper.WhenSelect.AddListener(HandleGrab);
            grabEventWrapper.WhenRelease.AddListener(HandleRelease);
            return;
        }
        
        // Unsubscribing removes the grab listeners and the input action handlers.
        grabEventWrapper.WhenSelect.RemoveListener(HandleGrab);
        grabEventWrapper.WhenRelease.RemoveListener(HandleRelease);
        if (action_Click_Direct != null)
            action_Click_Direct.performed -= HandleTakePictureInput;
        if (action_Zoom != null)
            action_Zoom.performed -= HandleZoomInput;
    }

    private void HandleTakePictureInput(InputAction.CallbackContext context)
    {
        // The shutter checks run in order: held (when required), not blacked out, not cooling
        // down, and this client has state authority.
        if (OnlyAllowPicsIfHeld && !_isGrabbed) return;
        if (_isBlocked) return;
        if (isShutterLocked) return;
        
        if (!HasStateAuthority)
            return;
        
        // TakePictureIfAble decides whether a photo is available; if not, an error notification is
        // shown instead.
        if (PlayerDataManager.Instance.GetLocalPlayer().TakePictureIfAble())
        {
            TakePicture();
            // Haptics
            HapticsHelper.SendImpulse(0.6f, 0.2f, InputDeviceRole.RightHanded);
            
            // The cooldown starts only when a photo was actually taken.
            LockShutter(shutterCooldown);
        }
        else
        {
            var notificationData = new NotificationData()
            {
                Message = "No photos Left",
                Duration = 3,
                NotificationType = NotificationType.Error,
                NotificationSource = NotificationSource.camera
            };
            
            NotificationSystem.Show(notificationData);
        }
    }

    private void LockShutter(float duration)
    {
        isShutterLocked = true;
        shutterLockTimer = duration;
    }
    
    /// <summary>
    /// Changes the zoom percent by y times speed times frame time, clamped to 0..1; for example, y
    /// 1 and speed 1 at 0.0139 s move 0.5 to about 0.514.
    /// </summary>
    private void HandleZoomInput(InputAction.CallbackContext context)
    {
        _zoomInput = context.ReadValue<Vector2>();
        // While not held, the input is still stored but the zoom percent does not change.
        if (IsGrabbed)
        {
            _currentZoomPercent += _zoomInput.y * _zoomSpeed * Time.deltaTime;
            _currentZoomPercent = Mathf.Clamp01(_currentZoomPercent);
            
            ApplyZoom();

            isZooming = !(_zoomInput.y == 0);

            if (isZooming)
            {
                // Haptics 
                HapticsHelper.SendImpulse(Mathf.Abs(_zoomInput.y) * 0.2f, 0.02f, InputDeviceRole.RightHanded);
            }

            // Check if user started or stopped zooming
            if (isZooming != wasZooming)
            {
                // Call or stop calling zoomIn when there is a change in zoom 
                if (isZooming)
                {
                    // A drop in percent since the last callback raises OnZoomIn; a rise or no
                    // change raises OnZoomOut.
                    if (previousZoomValue > _currentZoomPercent)
                    {
                        OnZoomIn.Invoke();
                    }
                    else
                    {
                        OnZoomOut.Invoke();
                    }
                }
                else
                {
                    OnZoomEnded.Invoke();
                }
            }
        }

        // Updated whether or not the camera is held, so the next comparison starts from the
        // current percent.
        previousZoomValue = _currentZoomPercent;
    }

    /// <summary>
    /// Blocking stops the throttled camera. Unblocking only clears the flag and leaves the render
    /// rate to the next grab or release.
    /// </summary>
    public void BlackOut(bool isBlocked)
    {
        _isBlocked = isBlocked;
        OnBlackout.Invoke(isBlocked);
        
        if (!isBlocked)
        {
            return;   
        }
        slowCameraComponent?.SetDisabled();
    }

    /// <summary>
    /// Uses the current lens, or the default lens data when none is attached.
    /// </summary>
    public void ApplyZoom()
    {
        cameraZoomController?.HandleZoom(ZoomPercent, currentModifierData != null ? currentModifierData : defaultLensData);
    }
    
    /// <summary>
    /// Sets only the flag and the owner's callbacks; the render rate is set by the grab handlers.
    /// </summary>
    public void SetHeld(bool isHeld)
    {
        _isGrabbed = isHeld;
        if (isHeld)
        {
            playerOwner?.GetCallbackManager().OnCameraGrabbed.Invoke();
        }
        else
        {   
            playerOwner?.GetCallbackManager().OnCameraReleased.Invoke();
        }
    }

    public Transform GetLensAttachmentPoint() => lensAttachmentPoint.transform;

    /// <summary>
    /// Returns 0 when no lens is attached.
    /// </summary>
    public float GetMinZoomDistance()
    {
        if (currentModifierData == null)
            return 0;
        
        return currentModifierData.cameraDistance;
    }
    
    /// <summary>
    /// Passing null removes the lens, restoring the default field of view and zoom limits and
    /// freeing the render texture. A lens applies its own values, builds a new render texture and
    /// reattaches the zoom controller.
    /// </summary>
    public void ApplyLensUpgrade(LensModifierData modifierData)
    {
        currentModifierData = modifierData;
        
        BlackOut(modifierData == null); // Blackout when no lens attached.

        // Without a render camera, only the blackout state and the lens reference change.
        if (m_RenderCamera == null) return;
        
        if (modifierData == null)
        {
            m_RenderCamera.fieldOfView = defaultLensData.fieldOfView;
            m_MinZoom = defaultLensData.MinZoom;
            m_MaxZoom = defaultLensData.MaxZoom;
            
            DestroyRenderTexture();
        }
        else
        {
            m_RenderCamera.fieldOfView = modifierData.fieldOfView;
            m_MaxZoom = modifierData.MaxZoom;
            m_MinZoom = modifierData.MinZoom;
            CreateRenderTexture();
            
            if (cameraZoomController)
            {
                cameraZoomController.OnAttach(this);
            }
        }
        
        OnNewLensEquipped.Invoke(modifierData);
        // Zoom is reapplied last, so it uses the new lens limits.
        ApplyZoom();
    }
    /// <summary>
    /// Clearing the controller moves the camera forward by the lens's MinZoom (or the default
    /// lens's) and shows the full texture.
    /// </summary>
    public void ApplyZoomInterface(CameraZoomBehaviour zoomController)
    {
        cameraZoomController = zoomController;
        
        if (zoomController == null)
        {
            CameraObject.transform.localPosition = Vector3.forward * (currentModifierData != null ? currentModifierData.MinZoom : defaultLensData.MinZoom);
            cameraFeedDisplayImage.uvRect = new Rect(0f, 0f, 1f, 1f);
        }
    }

    /// <summary>
    /// The count comes from the local player, not from this camera's owner.
    /// </summary>
    public int GetRemainingPhotos()
    {
        return PlayerDataManager.Instance.GetLocalPlayer().GetRemainingPhotos();
    }
    
    /// <summary>
    /// Raises OnCameraDataUpdated so listeners show the refilled count.
    /// </summary>
    public void RefillPhotos()
    {
        PlayerDataManager.Instance.GetLocalPlayer().RefillPhotos();
        OnCameraDataUpdated.Invoke();
    }
}

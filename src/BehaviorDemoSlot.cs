/*
 * Spawns the first prefab variant of a BirdDefinition as a child of this slot and shows one
 * behavior, either by cross-fading its Animator to the state named after behaviorType or by
 * handing that Animator to the SplineFollower to move along a SplineGroup. StartDemo is the entry
 * point, run from OnEnable when autoStart is set; it respawns the bird and then picks a path by
 * mode. The fields _spawnedRoot and _animator are shared by spawning, playback, the LateUpdate
 * replay and camera focus, and are null until a spawn succeeds. The camera methods choose a focus
 * transform and pass it to GymCameraController.Instance.
 */
using System;
using UnityEngine;

/// <summary>
/// Spawns a bird prefab under this slot and either plays the selected behavior animation
/// or drives it along a SplineGroup through the SplineFollower, without
/// needing a full VR bird setup.
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(SplineFollower))]
public class BehaviorDemoSlot : MonoBehaviour
{
    [Header("Bird")]
    public BirdDefinition birdDefinition;

    [Header("Behavior Category")]
    public BehaviorCategory selectedCategory;
    
    [Header("Current Settings")]
    public BirdBehaviorType behaviorType;
    /// <summary>
    /// SplineDriven starts the follower in StartDemo; any other value stops the follower and plays
    /// behaviorType in place.
    /// </summary>
    public DemoSlotMode mode;
    
    [Header("Spline Settings")]
    [Tooltip("Only used in SplineDriven mode.")]
    public SplineGroup splineGroup;
    
    [Header("Transition Settings")]
    public float transitionDuration = 0.1f;

    [Header("Options")]
    public bool autoStart = true;
    /// <summary>
    /// With autoStart on, true respawns the bird on every enable; false starts only when no bird
    /// has been spawned yet.
    /// </summary>
    public bool loopRestartOnEnable = true;

    [Tooltip("Optional. If set, will override the clip for this behavior (uses ProxyBird-style override).")]
    public AnimationClip overrideClip;
    
    [Header("Camera Focus")]
    public bool clickToFocus = true;

    [Tooltip("If empty, we’ll try to focus HeadMarker (if present), else Animator root, else this transform.")]
    public Transform explicitFocusPoint;

    /// <summary>
    /// Passed to the camera only when useOffsetOverride is true; otherwise null is passed, so the
    /// offset is left to the controller.
    /// </summary>
    public Vector3 cameraOffsetOverride = new Vector3(0f, 2f, -5.5f);
    public bool useOffsetOverride = true;

    [Header("Looping Safety Net")]
    public bool autoReplayIfNotLooping = true;

    /// <summary>
    /// Minimum seconds after a forced replay before LateUpdate may replay again.
    /// </summary>
    public float replayCooldown = 0.05f;

    private SplineFollower _follower;
    private Animator _animator;
    private GameObject _spawnedRoot;
    /// <summary>
    /// Time.time value before which LateUpdate skips its replay check.
    /// </summary>
    private float _nextReplayTime;
    
    #region Behavior Metadata---------------
    
    
    // ---------------------- PUBLIC VERSIONS ----------------------------
    
    // ---------------------- Ground Behaviors ----------------------
    
    // Idle
    public void PlayIdle()
    {
        // Each public Play method only sets behaviorType and cross-fades, so it switches the state
        // in either mode but never respawns the bird or starts or stops the follower.
        PlaySpecificBehavior(BirdBehaviorType.Ground_Idle);
    }
    
    // Peck Hop
    public void PlayPeckHop()
    {
        PlaySpecificBehavior(BirdBehaviorType.Ground_PeckHop);
    }
    
    // Moon
    public void PlayMoon()
    {
        PlaySpecificBehavior(BirdBehaviorType.Ground_Moon);
    }

    // Dead
    public void PlayDead()
    {
        PlaySpecificBehavior(BirdBehaviorType.Ground_PlayDead);
    }
    
    // Shy
    public void PlayGroundShy()
    {
        PlaySpecificBehavior(BirdBehaviorType.Ground_Shy);
    }

    // Preen
    public void PlayGroundPreen()
    {
        PlaySpecificBehavior(BirdBehaviorType.Ground_Preen);
    }
    
    // Sing
    public void PlayGroundSing()
    {
        PlaySpecificBehavior(BirdBehaviorType.Ground_Sing);
    }
    
    // Peck [RIG C ONLY]
    [Tooltip("Only available for Type C Rig.")]
    public void PlayGroundPeck()
    {
        PlaySpecificBehavior(BirdBehaviorType.Ground_Peck);
    }

    // Poop [RIG C ONLY]
    [Tooltip("Only available for Type C Rig.")]
    public void PlayGroundPoop()
    {
        PlaySpecificBehavior(BirdBehaviorType.Ground_Poop);
    }

    // ---------------------- Branch Behaviors ----------------------
    
    // Perch
    public void PlayPerch()
    {
        PlaySpecificBehavior(BirdBehaviorType.Branch_Perch);
    }

    // Shy
    public void PlayBranchShy()
    {
        PlaySpecificBehavior(BirdBehaviorType.Branch_Shy);
    }
    
    // Peck
    public void PlayBranchPeck()
    {
        PlaySpecificBehavior(BirdBehaviorType.Branch_Peck);
    }

    // Poop
    public void PlayBranchPoop()
    {
        PlaySpecificBehavior(BirdBehaviorType.Branch_Poop);
    }
    
    // Preen
    public void PlayBranchPreen()
    {
        PlaySpecificBehavior(BirdBehaviorType.Branch_Preen);
    }

    // Shake (Shook)
    public void PlayBranchShook()
    {
        PlaySpecificBehavior(BirdBehaviorType.Branch_Shook);
    }
    
    // Sing
    public void PlayBranchSing()
    {
        PlaySpecificBehavior(BirdBehaviorType.Branch_Sing);
    }

    // ---------------------- Sky Behaviors ----------------------
    
    // Soar
    public void PlaySoar()
    {
        PlaySpecificBehavior(BirdBehaviorType.Soaring_Idle);
    }
    
    // Poop
    public void PlayPoop()
    {
        PlaySpecificBehavior(BirdBehaviorType.Soaring_Poop);
    }
    
    //Sleepy
    public void PlaySleepy()
    {
        PlaySpecificBehavior(BirdBehaviorType.Soaring_Sleepy);
    }
        
    // ---------------------- Water Behaviors ----------------------
    
    // Swim [RIG C ONLY]
    [Tooltip("Only available for Type C Rig.")]
    public void PlaySwim()
    {
        PlaySpecificBehavior(BirdBehaviorType.Water_Swim);
    }
    
    // Dive [RIG C ONLY]
    [Tooltip("Only available for Type C Rig.")]
    public void PlayDive()
    {
        PlaySpecificBehavior(BirdBehaviorType.Water_Dive);
    }

    // ---------------------- PRIVATE VERSIONS ----------------------
    
    /// <summary>
    /// Handles any BirdBehaviorType animation with default settings.
    /// </summary>
    private void PlaySpecificBehavior(BirdBehaviorType type)
    {
        // Stored on the field, not just passed along, because the LateUpdate replay, StopFollower
        // and the clip override in SpawnBird all read behaviorType.
        behaviorType = type;
        Debug.Log($"[BehaviorDemoSlot] is playing {behaviorType.ToString()}.", this);
        PlayCurrentBehavior();
    }
    
    /// <summary>
    /// Funciton to play the currently selected behavior if there is an animator. Uses cross-fade to smooth the transition to motion when switching.
    /// </summary>
    public void PlayCurrentBehavior()
    {
        // The state is found by the enum member's name, for example "Ground_Idle". CrossFade takes
        // a normalized duration, so the default 0.1 means a tenth of the current state's length,
        // not seconds. Before StartDemo or after StopDemo the animator is null and nothing plays.
        if (_animator != null)
            _animator.CrossFade(behaviorType.ToString(), transitionDuration);
    }
    #endregion
    
    
    
    // Camera Focus --------------------------------------------------------------------
    #region Camera Focus--------------
    
    /// <summary>
    /// Identifies the most important point of interest to focus the camera on.
    /// </summary>
    private Transform GetBestFocusTarget()
    {
        // Priority order: explicit point, then a HeadMarker, then the Animator's object, then the
        // spawned root, then this slot.
        if (explicitFocusPoint != null)
            return explicitFocusPoint;

        // Searches this object and all children, spawned bird included, and takes the first
        // HeadMarker found.
        var head = GetComponentInChildren<HeadMarker>();
        if (head != null)
            return head.transform;

        if (_animator != null)
            return _animator.transform;

        if (_spawnedRoot != null)
            return _spawnedRoot.transform;

        return transform;
    }

    [ContextMenu("Focus Camera")]
    public void FocusCamera()
    {
        var cam = GymCameraController.Instance;
        if (cam == null)
        {
            Debug.LogWarning("[BehaviorDemoSlot] No GymCameraController.Instance found.", this);
            return;
        }

        var target = GetBestFocusTarget();
        // The cast makes both branches Vector3?, so null can be passed when the override is off.
        cam.Focus(target, useOffsetOverride ? cameraOffsetOverride : (Vector3?)null);
    }

    [ContextMenu("Follow Camera")]
    public void FollowCamera()
    {
        var cam = GymCameraController.Instance;
        if (cam == null)
        {
            Debug.LogWarning("[BehaviorDemoSlot] No GymCameraController.Instance found.", this);
            return;
        }

        var target = GetBestFocusTarget();
        cam.Follow(target, useOffsetOverride ? cameraOffsetOverride : (Vector3?)null);
    }

    [ContextMenu("Stop Following")]
    public void StopFollowingCamera()
    {
        // Unlike Focus and Follow, a missing controller is ignored without a warning.
        GymCameraController.Instance?.ClearTarget();
    }
    #endregion
    
    
    
    
    
    // Default Animation Controller --------------------------------------------------------------------
    #region Animation Controller------------
    
    private void Awake()
    {
        _follower = GetComponent<SplineFollower>();
    }

    private void OnEnable()
    {
        // Example: autoStart true and loopRestartOnEnable false means a disable and re-enable
        // keeps the existing bird, while the first enable, with no bird yet, still starts.
        if (autoStart && (loopRestartOnEnable || _spawnedRoot == null))
            StartDemo();
    }
    
    private void LateUpdate()
    {
        if (!autoReplayIfNotLooping) return;
        if (_animator == null) return;
        if (Time.time < _nextReplayTime) return;

        // Reads layer 0 only; other Animator layers are never checked.
        AnimatorStateInfo st = _animator.GetCurrentAnimatorStateInfo(0);

        // In SplineDriven mode, motion is driven by the follower, so no forced replay.
        if (mode == DemoSlotMode.SplineDriven) return;

        // A non-looping state reaches normalizedTime 1 when it finishes; a 2-second clip hits 1.0
        // after 2 seconds and is restarted from time 0. Looping states keep counting past 1 and
        // are skipped.
        if (!st.loop && st.normalizedTime >= 1f)
        {
            _animator.Play(behaviorType.ToString(), 0, 0f);
            _nextReplayTime = Time.time + replayCooldown; 
        }
    }

    [ContextMenu("Start Demo")]
    public void StartDemo()
    {
        // Returns before SpawnBird, so a bird spawned by an earlier call is left in place.
        if (birdDefinition == null)
        {
            Debug.LogWarning($"[BehaviorDemoSlot] No BirdDefinition set on {name}", this);
            StopFollower();
            return;
        }

        // SpawnBird despawns first, so calling StartDemo again replaces the bird instead of
        // stacking copies.
        SpawnBird();

        // Null here when the definition has no Variants[0] or the prefab has no Animator in its
        // hierarchy.
        if (_animator == null)
        {
            Debug.LogWarning($"[BehaviorDemoSlot] No Animator found after spawn on {name}", this);
            StopFollower();
            return;
        }

        if (mode == DemoSlotMode.SplineDriven)
        {
            if (splineGroup == null)
            {
                Debug.LogWarning($"[BehaviorDemoSlot] SplineDriven mode but no SplineGroup assigned on {name}", this);
                StopFollower();
                return;
            }

            // The group must be set before StartMoving so the follower has a path to move on.
            _follower.SetGroupReference(splineGroup);
            _follower.StartMoving();
        }
        else
        {
            // StopFollower already restarts the state from time 0; the cross-fade then blends into
            // that same state.
            StopFollower();
            PlayCurrentBehavior();
        }
    }

    [ContextMenu("Stop Demo")]
    public void StopDemo()
    {
        StopFollower();
        DespawnBird();
    }

    private void StopFollower()
    {
        // Ends following and disables the component, then restarts behaviorType from its first
        // frame so the bird is not left mid-motion.
        if (_follower != null)
        {
            _follower.ShutdownFollow();
            _follower.enabled = false;
            if (_animator != null)
                _animator.Play(behaviorType.ToString(), 0, 0f);
        }
    }

    private void SpawnBird()
    {
        // Ensure no previous spawn
        DespawnBird();

        // Only the first variant is ever used; a missing or null entry leaves _spawnedRoot and
        // _animator null.
        if (birdDefinition.Variants == null || birdDefinition.Variants.Length == 0 || birdDefinition.Variants[0] == null)
        {
            Debug.LogWarning($"[BehaviorDemoSlot] BirdDefinition {birdDefinition.name} has no Variants[0].", this);
            return;
        }

        // Parented to this slot, so it moves with the slot and is found by the child searches in
        // GetBestFocusTarget.
        _spawnedRoot = Instantiate(birdDefinition.Variants[0], transform);
        _spawnedRoot.name = $"{birdDefinition.name}_Variant0";

        _animator = _spawnedRoot.GetComponentInChildren<Animator>();
        if (_animator != null)
        {
            // Set here and set again below; the later assignments decide the final controller.
            if (birdDefinition.animatorOverrideController != null)
                _animator.runtimeAnimatorController = birdDefinition.animatorOverrideController;
        }

        // Keep follower alive (don’t grab SplineMover)
        if (_follower != null)
        {
            // Looks only on the root object, so GPBird is null when the root has no GameplayBird.
            _follower.GPBird = _spawnedRoot.GetComponent<GameplayBird>();
            _follower.directAnimator = _animator;
            // Re-enabled because StopFollower disables it; StartDemo disables it again outside
            // SplineDriven mode.
            _follower.enabled = true;
        }

        // Optional clip override (ProxyBird-style)
        if (overrideClip != null && _animator != null && birdDefinition.animatorOverrideController != null)
        {
            try
            {
                // A fresh override per spawn, so the definition's shared controller is not
                // changed. The indexer maps the clip whose name equals the behavior name to
                // overrideClip.
                var overrideCtrl = new AnimatorOverrideController(birdDefinition.animatorOverrideController);
                overrideCtrl[behaviorType.ToString()] = overrideClip;
                _animator.runtimeAnimatorController = overrideCtrl;
            }
            catch (Exception e)
            {
                // On failure the controller assigned above stays in use.
                Debug.LogWarning($"[BehaviorDemoSlot] OverrideClip failed on {name}: {e.Message}", this);
            }
        }
        else if (_animator != null && birdDefinition.animatorOverrideController != null)
        {
            _animator.runtimeAnimatorController = birdDefinition.animatorOverrideController;
        }

        // Keep ProxyBird-style controller data: set after the controller, since assigning one
        // resets the Animator's parameters.
        if (_animator != null)
            _animator.SetFloat("AnimationSpeed", birdDefinition.animationSpeedOverride);
    }

    private void DespawnBird()
    {
        if (_spawnedRoot != null)
        {
            // Destroy takes effect at the end of the frame, so during a respawn the old and new
            // birds briefly coexist; clearing the field at once keeps the old one from being
            // reused.
            Destroy(_spawnedRoot);
            _spawnedRoot = null;
        }

        // Cleared even when nothing was spawned, so PlayCurrentBehavior and LateUpdate do nothing
        // until the next spawn.
        _animator = null;

        if (_follower != null)
        {
            // Drops the follower's reference so it no longer drives the destroyed bird's Animator.
            _follower.directAnimator = null;
        }
    }
    #endregion
}

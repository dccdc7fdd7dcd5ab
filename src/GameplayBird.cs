/*
 * Runs one networked bird. Where setup runs, it loads the mesh variant for the networked BirdID,
 * sizes it and plays calls. The state authority also rolls the scale, counts down the lifespan,
 * schedules calls and drives spline movement and despawn. Setup begins from AfterSpawned or from
 * the spawner once BirdID is set. SetupBird resolves the definition and starts SetupRoutine, which
 * waits for the async instantiate before GetReferences and HandleSizeChange, since both need the
 * mesh. Despawn sends the bird along an exit spline, and DespawnBird then hands its network id to
 * BirdSpawnManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fusion;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using Color = UnityEngine.Color;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.XR.Hands;


public class GameplayBird : NetworkBehaviour, IAfterSpawned, IPublicFacingInterface
{
    /// <summary>
    /// Networked definition id; SetupBird does nothing while it is empty, so setup waits until the
    /// spawner assigns it.
    /// </summary>
    [Header("NetworkedProperties")] [Networked, UnitySerializeField]
    public NetworkString<_64> BirdID { get; set; }

    [Networked, UnitySerializeField] public BirdBehaviorType CurrentBirdBehaviorType { get; set; }

    /// <summary>
    /// Bumped by SetAnimation on each change; being a ushort it wraps from 65535 back to 0.
    /// </summary>
    [Networked, UnitySerializeField] public ushort AnimSeq { get; set; }
    /// <summary>
    /// Rolled by the state authority from sizeRange in SetupRoutine, then applied to the mesh and
    /// collider by HandleSizeChange.
    /// </summary>
    [Networked, UnitySerializeField] public float TargetScale { get; set; }

    /// <summary>
    /// When false, the lifespan countdown stays frozen, so the bird never despawns by age.
    /// </summary>
    public bool TrackLifespan = true;

    [Header("Photography Details")]
    public BirdDefinition BirdDefinition;

    [SerializeField] private Transform headTransform;
    [SerializeField] private Transform chestTransform;
    [SerializeField] private Transform centerPoint;
    [SerializeField] private GameObject birdMeshRef;
    
    [Header("Runtime values")]
    [SerializeField] private SplineFollower m_Follower;
    /// <summary>
    /// Seconds left to live; set from despawnTime only when birds expire, otherwise it keeps its
    /// default of zero.
    /// </summary>
    private float mBirdLifeSpan;
    /// <summary>
    /// Gates the authority tick; set at the end of setup and cleared in Despawn, so the lifespan
    /// despawn fires only once.
    /// </summary>
    private bool mIsBirdActive;
    [SerializeField] private int timesSetup;
    public Transform[] BorderPoints;

    [Header("Animation options")] 
    private Animator mBirdAnimator;

    private AudioSource mAudioSource;
    private FloatRange callRange;
    private float timeToNextCall;
    
    public BirdBehavior TargetBehaviour { get; set; }

    /// <summary>
    /// Both directions read the head, which falls back to the bird's root transform when the mesh
    /// has no HeadMarker.
    /// </summary>
    public Vector3 LookingAt => headTransform.forward;
    
      public Vector3 birdFront => headTransform.forward;

    Vector3 centerPointPosition => centerPoint.position;
    
    [SerializeField] private DG.Tweening.Ease DespawnEase = Ease.OutSine;
    
    [SerializeField] private bool visualizeScore;
    [SerializeField] TMP_Text scoreText;
    private HandheldCamera handheldCamera;
    private string scoreOutput;
    private BoxCollider boxCollider;


    #region Setup
    public void SetupBird()
    {
        if (BirdID.Equals(""))
            return;

        // An id that resolves to no definition leaves the bird unset; no mesh is loaded.
        BirdDefinition = BirdManager.Instance.GetBirdDefByID(BirdID);

        if (BirdDefinition != null)
        { // make sure it defines something
            StartCoroutine(SetupRoutine());
        }
    }

   
    IEnumerator SetupRoutine()
    {

        if (BirdDefinition == null)
        {
            Debug.Log($"[{GetType()}] Failed to obtain def with id {BirdID} for {BirdManager.Instance.GetBirdDefByID(BirdID).DisplayName}", this);
        }

        // The audio source sits on the bird itself, not on its mesh, so a call RPC that reaches
        // this peer before the mesh has loaded can play.
        mAudioSource = GetComponent<AudioSource>();
        
        // Create a task to instantiate the game object
        AsyncInstantiateOperation<GameObject> loadTask = InstantiateAsync(BirdDefinition.Variants[0],
          transform,
          transform.position,
          transform.rotation);

        // Wait for the bird body
        while (loadTask.isDone == false)
        {
            // Yields one frame at a time until the variant has been instantiated under this
            // transform.
            yield return null;
        }

        //pUL out the object from the task
        birdMeshRef = loadTask.Result[0];
    

        // Set the transform to 0,0
        birdMeshRef.transform.localPosition = Vector3.zero;
        // Zeroing the local pose puts the mesh exactly on the networked root, which the spline
        // follower moves.
        birdMeshRef.transform.localRotation = Quaternion.Euler(Vector3.zero);

        // Get head ref
        HeadMarker headMarker = birdMeshRef.GetComponentInChildren<HeadMarker>();
        headTransform = headMarker ? headMarker.transform : null;

        if (!headTransform)
        {
            headTransform = this.transform;
        }

        if (HasStateAuthority)
        {
            // Only the authority rolls the scale; other peers use the replicated TargetScale.
            TargetScale = BirdDefinition.sizeRange.GetRandom();

            if (BirdManager.Instance.birdsExpire)
            {
                mBirdLifeSpan = BirdDefinition.despawnTime;
            }
        }


        // Runs after the mesh exists, so the animator is taken from the loaded variant, not found
        // by a child search.
        GetReferences();
        HandleSizeChange();

       if (HasStateAuthority)
       {
           // Sent to all peers, so every client hears the intro call.
           RPC_SpawnCall();

           mIsBirdActive = true;
           
           // start moving if assigned a spline
           if (m_Follower.splineGroup != null)
               m_Follower.StartMoving();
       }
    }

    

    void HandleSizeChange()
    {
        // Example: TargetScale 2 gives a mesh scale of (2,2,2), a collider size of (2,2,2) and a
        // center of (0,1,0).
        Vector3 scaleVector = Vector3.one * TargetScale;
        
        birdMeshRef.transform.localScale = scaleVector;

        boxCollider.size = scaleVector;
        
        // Half the height upward keeps the box's bottom on the pivot rather than centred on it.
        boxCollider.center = new Vector3(0, scaleVector.y/2, 0);
    }
    
    void GetReferences()
    {
        boxCollider = GetComponent<BoxCollider>(); 
        mAudioSource = GetComponent<AudioSource>();
        
        // Prefers the loaded mesh's own Animator and falls back to any Animator below this object.
        if (birdMeshRef)
            mBirdAnimator = birdMeshRef.GetComponent<Animator>(); 
        else
            mBirdAnimator = GetComponentInChildren<Animator>();

    }
    #endregion

    #region RPCs
    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_SpawnCall()
    {
        // Plays only when a definition and an intro clip both exist, so a bird without a clip
        // stays silent.
        if (BirdDefinition && BirdDefinition.IntroCall)
        {
            mAudioSource.PlayOneShot(BirdDefinition.IntroCall);
        }
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_BirdCall(int targetClip)
    {
        // targetClip is the index the authority got from GetRandomCall, looked up in this peer's
        // own Calls array.
        mAudioSource.PlayOneShot(BirdDefinition.Calls[targetClip]);
    }

    #endregion

    void Update()
    {
        if (ScoreManager.Instance != null && ScoreManager.Instance.VisualizeScores)
        {
            if (handheldCamera == null)
            {
                // Searched lazily and cached; if none exists yet, this frame draws nothing.
                handheldCamera = FindFirstObjectByType<HandheldCamera>(); 
                if (handheldCamera == null) return;
            }
            
            // Each grade is shown as the ScoreManager tier, cast to int, followed by the raw value
            // to three decimals.
            float distanceScore = ScoreManager.Instance.GradeDirection(handheldCamera.CameraObject, this);
            scoreOutput += $"Direction: [{Convert.ToInt32(ScoreManager.Instance.DirectionScores(distanceScore))}] {distanceScore.ToString("F3")}\n";
            float centerScore = ScoreManager.Instance.GradeViewportDistance(handheldCamera.CameraObject, this);
            scoreOutput += $"Center:  [{Convert.ToInt32(ScoreManager.Instance.DistanceFromCenterScores(centerScore))}] {centerScore.ToString("F3")}\n";
            scoreText?.SetText(scoreOutput);

            // Cleared after display so each frame's text holds only that frame's two lines.
            scoreOutput = "";
        }
        else
        {
            scoreText?.SetText("");
        }
    }

    #region FlockBehaviour

    public override void FixedUpdateNetwork()
    {
        // Only the host does this
        if (HasStateAuthority && mIsBirdActive)
        {
            // Example: despawnTime 30 counts down each tick until it drops below zero, and the
            // next tick calls Despawn.
            if (mBirdLifeSpan >= 0)
            {
                if (TrackLifespan)
                    mBirdLifeSpan -= Time.fixedDeltaTime;
            }
            else
            {
                // Set the bird to go away
                Despawn();
            }
            
            // call timer
            timeToNextCall -= Time.fixedDeltaTime;

            if (timeToNextCall <= 0)
            {
                // timeToNextCall starts at zero, so the first active tick already rolls a call and
                // then waits a fresh calltime.
                timeToNextCall = BirdDefinition.calltime.GetRandom();
                
                int callClip = BirdDefinition.GetRandomCall();

                // A result of -1 means no call this time; the timer still restarts.
                if (callClip != -1)
                {
                    RPC_BirdCall(callClip);
                }
            }
        }
    }
#endregion

    #region Behavior Control

    /// <summary>
    /// Array.Find returns the enum's default value when no possible behaviour matches index; if
    /// even the Soaring_Idle lookup fails, the bird despawns.
    /// </summary>
    [ObsoleteAttribute]
    public void TriggerBehaviorByIndex(int index)
    {
        if (BirdBehaviourManager.GetBirdBehaviorOfType(Array.Find(BirdDefinition.possibleBehaviors, e => (int)e == index), out BirdBehavior behavior))
        {
            TargetBehaviour = behavior;
        }
        else
        {
            BirdBehaviourManager.GetBirdBehaviorOfType(BirdBehaviorType.Soaring_Idle, out behavior);
            TargetBehaviour = behavior;
        }

        if (TargetBehaviour == null)
        {
            DespawnBird();
            return;
        }
        
        AssignSpline();
        
        CurrentBirdBehaviorType = Array.Find(BirdDefinition.possibleBehaviors, e => (int)e == index);
    }
    
    [ObsoleteAttribute]
    public void AssignSpline()
    {
        m_Follower.splineGroup = TargetBehaviour.GetBehaviorSpline();
    }
    
    /// <summary>
    /// Every peer stores the group, but only the state authority starts moving along it.
    /// </summary>
    public void SetSplineGroup(SplineGroup splineGroup)
    {
        m_Follower.splineGroup = splineGroup;
        
        if (HasStateAuthority)
            m_Follower.StartMoving();
    }


    #endregion

    /// <summary>
    /// Only the authority despawns. The bird leaves along a random despawn point's exit spline, or
    /// is removed at once when there is none.
    /// </summary>
    public void Despawn()
    {
        if (HasStateAuthority)
        {
            mIsBirdActive = false;

            m_Follower?.ShutdownFollow();
            // Tween to a point off screen

            mBirdAnimator.SetFloat("SpeedModifier", 1f);
       
            DespawnPoint dp = BirdBehaviourManager.GetRandomDespawnPoint();

            if (dp)
            {
                dp.GetPointExitAt(transform);
            
                m_Follower.SetGroupReference(dp.ReferenceGroup);
                // DespawnBird runs when the exit path's animation ends, and it removes this
                // listener itself.
                m_Follower.OnAnimationEnd.AddListener(DespawnBird);
           
                m_Follower.StartMoving();
            }
            else
            {
                DespawnBird();
            }

            // Returns this bird's behaviour to BirdBehaviourManager.
            BirdBehaviourManager.AddBehaviour(TargetBehaviour);
        }
    }

    void DespawnBird()
    {
        // Unhooked first so the follower does not keep calling into a bird that is gone.
        m_Follower.OnAnimationEnd.RemoveListener(DespawnBird);
        BirdSpawnManager.Instance.DespawnBird(GetComponent<NetworkObject>().Id);
    }

    #region Animation Behavior Interfacing

    public BirdBehaviorType[] GetPossibleBehaviours()
    {
        return BirdDefinition.possibleBehaviors;
    }

    public void OnBehaviourChanged()
    {
        // Fires the Animator trigger named after the enum value, so trigger names must match
        // BirdBehaviorType names.
        mBirdAnimator?.SetTrigger(CurrentBirdBehaviorType.ToString());
    }

    public void SetAnimation(BirdBehaviorType anim)
    {
        // Changes come only from the authority and only while following a spline; other peers see
        // the networked values.
        if (HasStateAuthority && m_Follower.splineGroup)
        {
            CurrentBirdBehaviorType = anim;
            AnimSeq++;

            OnBehaviourChanged();
        }
    }

    /// <summary>
    /// Skips setup when the mesh is already loaded; if BirdID is still empty here, SetupBird
    /// returns and the spawner's later call does the setup.
    /// </summary>
    public void AfterSpawned()
    {
        if (birdMeshRef == null)
        {
            SetupBird();
        }
    }

    #endregion
}

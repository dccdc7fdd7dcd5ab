/*
 * On request, takes a bird definition and builds its own override controller from it. It can swap
 * in one clip, then moves along a spline group while playing the chosen behaviour.
 */
using UnityEngine;

public class ProxyBird : MonoBehaviour
{
    [SerializeField] private BirdDefinition mBirdDefinition;
    [SerializeField] private SplineFollower m_Follower;

    private Animator animator;

    [SerializeField] private AnimatorOverrideController overrideController;

    private void Awake() {
        m_Follower = GetComponent<SplineFollower>();
    }

    public void SetBirdDefinitionAndSpline(BirdDefinition def, SplineGroup group, BirdBehaviorType replacementType, AnimationClip clip) {
        mBirdDefinition = def;
        // Called first so the child Animator is looked up before it is used below.
        SetAnimation(replacementType);
        // A fresh override controller keeps clip swaps off the definition's own controller asset.
        overrideController = new AnimatorOverrideController(def.animatorOverrideController);
        if (clip != null) ReplaceTargetAnimation(clip, replacementType);
        else animator.runtimeAnimatorController = overrideController;
        animator.SetFloat("AnimationSpeed", def.animationSpeedOverride);
        m_Follower.directAnimator = animator;
        m_Follower.SetGroupReference(group);
        m_Follower.StartMoving();
        // Played again after the controller change so the animator enters the behaviour's state.
        SetAnimation(replacementType);
    }

    public void ReplaceTargetAnimation(AnimationClip clip, BirdBehaviorType type) {
        string type_str = type.ToString();
        Debug.Log($"[{GetType()}]: Clip name {type_str} replaced with {clip.name} when {type}", this);

        // The override slot is looked up by the behaviour type's enum name, so the base
        // controller's clip must carry exactly that name.
        overrideController[type_str] = clip;
        animator.runtimeAnimatorController = overrideController;

    }

    private void OnValidate() {
        Awake();
    
    }

    public void SetAnimation(BirdBehaviorType birdBehaviorType) {

        if (animator == null)
        {
            animator = GetComponentInChildren<Animator>();
        }
        animator?.Play(birdBehaviorType.ToString());

    }

}

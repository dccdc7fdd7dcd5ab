/*
 * Test hook for bird animations. Each inspector change refills the list with every BirdBehavior in
 * the scene. TestAnimation then hands the first ProxyBird it finds several things: the chosen
 * definition, the SplineGroup beside the first behaviour of the chosen type, that type, and an
 * optional clip to override.
 */
using System.Collections.Generic;
using UnityEngine;

public class BirdAnimationHelper : MonoBehaviour
{
    [SerializeField] private AnimatorOverrideController overrideController;

    [SerializeField] private List<BirdBehavior> behaviourSplines = new();

    [Space]
    [Header("=======Animation Testing Area ======")]
    [Tooltip("Waht is the bird you're trying to test it with?")]
    public BirdDefinition targetBird;
    [Tooltip("What do you want the bird to be doing?")]
    public BirdBehaviorType targetBehaviour;
    public AnimationClip animationClipToTest;


    [System.Serializable]
    public class BehaviourSplinePair
    {
        public BirdBehaviorType behaviorType;
        public SplineGroup splineGroup;
    }

    public void TestAnimation() {


        // Without a definition there is nothing to test, so the proxy is left alone.
        if (!targetBird) return;

        // Find proxy bird
        var proxy = FindFirstObjectByType<ProxyBird>();

        // Set the definition and find the correct spline
        proxy.SetBirdDefinitionAndSpline(targetBird, GetSplineOfType(targetBehaviour), targetBehaviour, animationClipToTest);
    }

    void FindBird() {

    }


    private void OnValidate() {
        FindSplines();

    }

    void FindSplines() {
        behaviourSplines.Clear();
        behaviourSplines.AddRange(FindObjectsByType<BirdBehavior>(FindObjectsSortMode.None));

    }


    /// <summary>
    /// Returns the SplineGroup on the first listed behaviour whose type matches; with no match it
    /// logs a warning and falls back to the first entry's group.
    /// </summary>
    public SplineGroup GetSplineOfType(BirdBehaviorType type) {
        foreach (var behavior in behaviourSplines) {
            if (behavior.GetBirdBehaviorType() == type)
                return behavior.GetComponent<SplineGroup>();
        }

        Debug.LogWarning($"No spline group found for behavior type {type}.");
        return behaviourSplines[0].GetComponent<SplineGroup>();
    }
}

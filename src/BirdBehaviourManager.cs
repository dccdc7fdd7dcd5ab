/*
 * Keeps one static pool of free bird behaviours and a list of despawn points, both shared by every
 * caller. BirdBehavior adds itself on enable and removes itself on disable. Each handout removes
 * the chosen behaviour from the pool, so two birds can't get the same one until it is added again.
 */
using System.Collections.Generic;
using UnityEngine;

// Hands out the enabled behaviours that no bird is using; a bird gives its behaviour back when it leaves.
public static class BirdBehaviourManager
{
    public static List<DespawnPoint> DespawnPoints = new List<DespawnPoint>();

    private static readonly List<BirdBehavior> freeBehaviours = new List<BirdBehavior>();

    public static bool GetBirdBehaviorOfType(BirdBehaviorType type, out BirdBehavior behavior)
    {
        List<BirdBehavior> matches = freeBehaviours.FindAll(b => b.GetBirdBehaviorType() == type);
        // The integer Random.Range excludes its upper bound, so with three matches it picks index
        // 0, 1 or 2; with no matches behavior is null and the Remove below finds nothing.
        behavior = matches.Count > 0 ? matches[Random.Range(0, matches.Count)] : null;
        freeBehaviours.Remove(behavior);
        return behavior != null;
    }

    public static BirdBehavior GetAnySplineGroup()
    {
        if (freeBehaviours.Count == 0)
            return null;

        BirdBehavior behavior = freeBehaviours[Random.Range(0, freeBehaviours.Count)];
        freeBehaviours.Remove(behavior);
        return behavior;
    }

    public static void AddBehaviour(BirdBehavior behavior)
    {
        // A behaviour already in the pool is not added twice, so enabling it again cannot make it
        // go to two birds.
        if (behavior != null && !freeBehaviours.Contains(behavior))
            freeBehaviours.Add(behavior);
    }

    public static void RemoveBehaviour(BirdBehavior behavior)
    {
        freeBehaviours.Remove(behavior);
    }

    public static DespawnPoint GetRandomDespawnPoint()
    {
        // Returns null when no despawn point has been added.
        return DespawnPoints.Count > 0 ? DespawnPoints[Random.Range(0, DespawnPoints.Count)] : null;
    }
}

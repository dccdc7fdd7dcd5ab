/*
 * Picks a bird behaviour by weighted random choice over a serialized behaviour-to-weight
 * dictionary, whose weights RestrictPossibleBehaviours can zero.
 */
using System;
using AYellowpaper.SerializedCollections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BirdAnimationStep : MonoBehaviour
{
    [SerializeField] private SerializedDictionary<BirdBehaviorType, int> PossibleBehaviours = new();


    public BirdBehaviorType GetRandomBehaviourForThisStep()
    {
        if(PossibleBehaviours.Count == 0) 
            return BirdBehaviorType.Other;

        // A single entry is returned without looking at its weight.
        if (PossibleBehaviours.Count == 1)
            foreach (var b in PossibleBehaviours.ToList())
                return b.Key;

        int totalWeight = 0; // Compute the total weight
        foreach (var b in PossibleBehaviours)
            totalWeight += b.Value;

        // The upper bound is exclusive: weights A=1, B=3 give a roll of 0..3, where 0 picks A and
        // 1..3 pick B.
        int randomWeight = UnityEngine.Random.Range(0, totalWeight); // Generate a random number within the total weight
        int cumulativeWeight = 0;

        foreach (var behavior in PossibleBehaviours)// Find the behaviour corresponding to the random weight
        {
            cumulativeWeight += behavior.Value;
            if (randomWeight < cumulativeWeight)
                return behavior.Key;
        }
        // Reached when every weight is zero, since no cumulative sum then exceeds the roll.
        return BirdBehaviorType.Other; // Fallback
    }
    public void RestrictPossibleBehaviours(List<BirdBehaviorType> allowedBehaviours)
    {
        if(PossibleBehaviours.Count == 0)
            return; 

        // Keys are copied because the dictionary is written in the loop; disallowed entries stay,
        // weighted 0.
        foreach (var key in PossibleBehaviours.Keys.ToList())
            if (!allowedBehaviours.Contains(key))
                PossibleBehaviours[key] = 0;
    }
}

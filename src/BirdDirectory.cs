/*
 * Holds an inspector-edited list of bird definitions so other code can reference them from one
 * asset.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "BirdDirectory", menuName = "Scriptable Objects/BirdDirectory")]
public class BirdDirectory : ScriptableObject
{
    public List<BirdDefinition> AllBirdsList;

    public BirdDefinition GetBirdDef(int birdKey)
    {
        return null;
    }
}

/*
 * Serializable pairing of a bird rarity with an IntRange starting at 1 and 2.
 */
using UnityEngine;

[System.Serializable]
public class BirdRandomTarget
{
    public BirdRarity targetRarity;
    public IntRange intRange = new IntRange(1, 2);
}

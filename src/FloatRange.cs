/*
 * A serializable min and max pair that gives a random float between them.
 */
using System;

[Serializable]
public struct FloatRange
{
    public float min;
    public float max;

    public float GetRandom()
    {
        return UnityEngine.Random.Range(min, max);
    }
}

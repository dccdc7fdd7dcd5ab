using System;

[Serializable]
public struct IntRange
{
    public int min;
    public int max;

    public IntRange(int min, int max)
    {
        this.min = min;
        this.max = max;
    }

    // Both ends are included: IntRange(1, 2) gives 1 or 2.
    public int GetRandom()
    {
        return UnityEngine.Random.Range(min, max + 1);
    }
}

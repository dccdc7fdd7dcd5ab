using System;
using System.Collections.Generic;
using AYellowpaper.SerializedCollections;

[Serializable]
public class RollableDictionary<T>
{
    public SerializedDictionary<T, int> Options = new SerializedDictionary<T, int>();

    // Weighted pick: weights {A:1, B:3} give B three times in four. Returns null when no weight is above 0.
    public T GetWeightedOption()
    {
        int totalWeight = 0;
        foreach (var option in Options)
            totalWeight += option.Value;

        if (totalWeight <= 0)
            return default;

        int roll = UnityEngine.Random.Range(0, totalWeight);
        foreach (var option in Options)
        {
            roll -= option.Value;
            if (roll < 0)
                return option.Key;
        }
        return default;
    }

    public void SetAllProbabilitiesTo(int value)
    {
        foreach (T key in new List<T>(Options.Keys))
            Options[key] = value;
    }
}

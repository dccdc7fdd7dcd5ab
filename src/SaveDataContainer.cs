/*
 * Flattens a string-keyed dictionary of objects into three parallel string lists that Unity can
 * serialize, and rebuilds the dictionary from them. Index i in keys, values and types describes
 * one entry. Values are written with ToString, except string arrays, which go through a JSON
 * wrapper. ToDictionary rebuilds only int, float, bool, string and string[] values.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using System.Security.Cryptography;

[Serializable]
public class SaveDataContainer
{
    /// <summary>
    /// The three lists must stay the same length and order, because ToDictionary reads all three at
    /// each index.
    /// </summary>
    public List<string> keys = new List<string>();
    public List<string> values = new List<string>();
    public List<string> types = new List<string>();

    public SaveDataContainer() { }

    public SaveDataContainer(Dictionary<string, object> data)
    {
        foreach (var kvp in data.ToList())
        {
            keys.Add(kvp.Key);
            // ToString on an array yields only its type name, so a string array is wrapped and
            // written as JSON to keep its contents.
            if (kvp.Value is string[] strArray)
            {
                // Handle string[] specifically
                var wrapper = new StringArrayWrapper { array = strArray };
                values.Add(JsonUtility.ToJson(wrapper));
            }
            else
            {
                values.Add(kvp.Value.ToString());
            }
            // The assembly-qualified name lets Type.GetType resolve the type again in
            // ToDictionary.
            types.Add(kvp.Value.GetType().AssemblyQualifiedName);
        }
    }

    public Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();

        for (int i = 0; i < keys.Count; i++)
        {
            Type type = Type.GetType(types[i]);
            object value = null;

            if (type == typeof(int))
            {
                if (int.TryParse(values[i], out int intValue))
                {
                    value = intValue;
                }
                else
                {
                    Debug.LogError($"Failed to parse int for key '{keys[i]}' with value '{values[i]}'.");
                    continue;
                }
            }
            else if (type == typeof(float))
            {
                if (float.TryParse(values[i], out float floatValue))
                {
                    value = floatValue;
                }
                else
                {
                    Debug.LogError($"Failed to parse float for key '{keys[i]}' with value '{values[i]}'.");
                    continue;
                }
            }
            else if (type == typeof(bool))
            {
                if (bool.TryParse(values[i], out bool boolValue))
                {
                    value = boolValue;
                }
                else
                {
                    Debug.LogError($"Failed to parse bool for key '{keys[i]}' with value '{values[i]}'.");
                    continue;
                }
            }
            else if (type == typeof(string))
            {
                value = values[i];
            }
            else if (type == typeof(string[]))
            {
                try
                {
                    // JsonUtility throws on malformed JSON, and the catch then skips the entry.
                    var wrapper = JsonUtility.FromJson<StringArrayWrapper>(values[i]);
                    value = wrapper.array;
                }
                catch (Exception ex)
                {
                    Debug.LogError($"Failed to parse string[] for key '{keys[i]}' with value '{values[i]}': {ex}");
                    continue;
                }
            }
            else
            {
                Debug.LogError($"Unsupported type in SaveData: {types[i]}");
                continue;
            }

            dictionary[keys[i]] = value;
        }

        return dictionary;
    }

    /// <summary>
    /// JsonUtility cannot serialize a bare array at the top level, so the array is carried as a
    /// field of this wrapper.
    /// </summary>
    [Serializable]
    private class StringArrayWrapper
    {
        public string[] array;
    }
}

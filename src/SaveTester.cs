/*
 * On Start, serializes a dictionary to JSON through SaveDataContainer and logs it. It then reads
 * the JSON back and logs each key, each value and the value's full type name, as a round-trip
 * check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SaveTester : MonoBehaviour
{
    [SerializeField] private MilestoneCatalogue catalogue;

    private Dictionary<string, object> objectDictionary = new();

    private void Start()
    {
        foreach (Milestone m in catalogue.MilestoneList)
        {

        }


        string json = JsonUtility.ToJson(new SaveDataContainer(objectDictionary));
        Debug.Log("Json: " + json, this);

        // Handle Reading
        SaveDataContainer container = JsonUtility.FromJson<SaveDataContainer>(json);
        Dictionary<string, object> dict = container.ToDictionary();
        List<KeyValuePair<string, object>> kvpList = dict.ToList();

        foreach (var kvp in kvpList)
        {
            // AssemblyQualifiedName shows exactly which type each value came back as after the
            // JSON round trip.
            Debug.Log($"Key {kvp.Key} : value {kvp.Value} Type: {kvp.Value.GetType().AssemblyQualifiedName}", this);
        }
    }
}

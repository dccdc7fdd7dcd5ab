/*
 * Holds a last login time and a serialized daily pool that maps bird definitions to integer
 * values.
 */
using AYellowpaper.SerializedCollections;
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "SessionToken", menuName = "Scriptable Objects/SessionToken", order = 1)]
public class SessionToken:ScriptableObject
{
    public DateTime lastLogin;

    [SerializeField]
    SerializedDictionary<BirdDefinition, int> dailyPool = new SerializedDictionary<BirdDefinition, int>();

    public bool IsNewLogin()
    {
        return true;
    }
}

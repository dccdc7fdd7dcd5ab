/*
 * Serializable record of the player's equipped camera, lens, polaroid and charm, plus string-keyed
 * item GameObjects shown through SerializedDictionary.
 */
using System;
using UnityEngine;
using AYellowpaper.SerializedCollections;

[Serializable]
public class PlayerRuntimeInventoryList
{
    public HandheldCamera equippedCamera;
    public CameraModifier_Lens equippedLens;
    public PhotoObject equipedPolaroid;
    public CameraMod equipedCharm;
  
    public SerializedDictionary<string, GameObject > allItems = new SerializedDictionary<string, GameObject >();

    public PlayerRuntimeInventoryList()
    {
        allItems = new SerializedDictionary<string, GameObject>();
    }
}

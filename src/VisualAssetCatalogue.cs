/*
 * Maps keys to assets in a serialized dictionary and falls back to defaultValue when a key has no
 * entry.
 */
using AYellowpaper.SerializedCollections;
using UnityEngine;

//Base class for visual assets
public class VisualAssetCatalogue<AssetKey, AssetType> : ScriptableObject
{
    [SerializeField] protected SerializedDictionary<AssetKey, AssetType> AssetDictionary = new SerializedDictionary<AssetKey, AssetType>();
    public AssetType defaultValue;

    public AssetType GetAssetFor(AssetKey assetKey)
    {
        // A missing key gives defaultValue rather than throwing.
        if (!AssetDictionary.ContainsKey(assetKey))
        {
            return defaultValue;
        }

        return AssetDictionary[assetKey];
    }
}

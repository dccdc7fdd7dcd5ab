/*
 * Editor-creatable asset that specialises the visual asset catalogue for bird rarities and
 * sprites.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "Bird Frames Catalogue", menuName = "Scriptable Objects/AssetDictionaries/Bird Frames", order = 1)]
public class BirdRarityFrames : VisualAssetCatalogue<BirdRarity, Sprite>
{
}

/*
 * Maps a bird rarity to a number of visible images: common 1, uncommon and rare 2, superrare and
 * ultrarare 3, any other value 0. For example, BirdRarity.rare enables the first two images.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class RarityDisplay : NumberOfObjectsDisplay<Image>, IView<BirdRarity>
{
    

    public void UpdateVisuals(BirdRarity Data)
    {
        switch (Data)
        {
            case BirdRarity.common:
                SetElementsVisible(1);
                break;

            case BirdRarity.uncommon:
            case BirdRarity.rare:
                SetElementsVisible(2);
                break;

            case BirdRarity.superrare:
            case BirdRarity.ultrarare:
                SetElementsVisible(3);
                break;

            default:
                SetElementsVisible(0);
                break;
        }
    }
}

/*
 * Fills a photo card from a PhotoData: the raw image gets the photo texture, and the name,
 * behaviour, rarity, date, lens and star displays get their values through null-conditional calls.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class View_Photo : MonoBehaviour, IView<PhotoData>
{
    [SerializeField] private RawImage photo;
    [SerializeField] private TMP_Text birdName;
    [SerializeField] private TMP_Text behaviour;
    [SerializeField] private TMP_Text rarity;
    [SerializeField] private TMP_Text date;
    [SerializeField] private TMP_Text lens;
    [SerializeField] private StarScoreDisplays stars;

    public void UpdateVisuals(PhotoData Data)
    {
        photo.texture = Data.GetPhotoTexture();
        birdName?.SetText(Data.GetMainBirdName());
        behaviour?.SetText(Data.GetMainBirdBehaviour());
        // GetMainBirdRarityAsString needs a PhotoScore, which a streamed print (PhotoObject) lacks.
        rarity?.SetText(Data.MainBirdScores() ? Data.GetMainBirdRarityAsString() : "");
        date?.SetText(Data.GetDisplayDate());
        lens?.SetText(Data.GetLensData());
        stars?.SetElementsVisible(Data.Stars);
    }
}

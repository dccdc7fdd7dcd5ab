/*
 * Results screen. AddPhoto instantiates a thumbnail under the container, initialises its
 * BirdPictureInfo with a reference back to this page, records it and highlights it. Pressing a
 * thumbnail calls DisplayPhoto, which copies that entry's photo, name, description and score
 * breakdown into the highlight widgets. Clear empties the list and destroys the thumbnails.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResultsPage : MonoBehaviour
{
    [SerializeField] private GameObject m_PhotoContainer;
    [SerializeField] private GameObject m_BirdPhotoPrefab;

    [SerializeField] private RawImage m_HighlightPhoto;
    [SerializeField] private TextMeshProUGUI m_BirdName;
    [SerializeField] private TextMeshProUGUI m_Description;
    [SerializeField] private TextMeshProUGUI m_ScoreBreakdown;

    private List<BirdPictureInfo> mBirdPictureInfos;

    private void Awake()
    {
        mBirdPictureInfos = new List<BirdPictureInfo>(); // Initialize the list
    }

    public void Clear()
    {
        //empty list of photos
        mBirdPictureInfos.Clear();
        //empty content of photo container
        foreach (Transform child in m_PhotoContainer.transform)
        {
            // Destroy takes effect at the end of the frame, so destroying children while iterating
            // the container does not disturb the loop.
            Destroy(child.gameObject);
        }
    }

    public void AddPhoto(Texture2D photo, string name, string description, BirdScore birdScore)
    {
        GameObject newPhoto = Instantiate(m_BirdPhotoPrefab);
        // false keeps the prefab's local transform values rather than its world position, as UI
        // layout expects.
        newPhoto.transform.SetParent(m_PhotoContainer.transform, false); // Set the parent to keep the hierarchy consistent

        BirdPictureInfo info = newPhoto.GetComponent<BirdPictureInfo>();
        info.Init(photo, name, description, this); // Initialize the BirdPictureInfo
        mBirdPictureInfos.Add(info); // Add the info to the list

        // MainBird is set after Init, which does not touch it, and before the highlight so that
        // the score breakdown appears.
        info.MainBird = birdScore;

        // Always highlight the last photo added
        DisplayPhoto(info);
    }

    public void DisplayPhoto(BirdPictureInfo info)
    {
        m_HighlightPhoto.texture = info.Photo.texture;
        m_BirdName.text = info.BirdName;
        m_Description.text = info.Description;
        BirdScore score = info.MainBird;
        // A null score gives an empty breakdown; otherwise it shows four lines, one per score
        // component.
        m_ScoreBreakdown.text = score == null ? "" : $"Visibility: {score.NumPointsInFrameScore}\nDirection: {score.Direction}\nDistance from center: {score.DistFromCenter}\nTotal: {score.TotalScore}";
    }
}

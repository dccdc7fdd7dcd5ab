/*
 * Shows the player's photo album on a canvas and fills a detail panel for the photo the player
 * picks. Show(true) creates one PhotoAlbumEntry row for each photo in the local player's album
 * data, and Show(false) destroys every row. Each row loads its own texture from disk in Init, then
 * raises the static PhotoSelectedEvent when it is picked. OnPhotoSelected, registered in Start,
 * then builds the main sprite from that texture and writes the score lines. Start must have run
 * before any row is selected, because the event is created there.
 */
using Oculus.Platform;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PhotoAlbumManager : MonoBehaviour
{
    private List<PhotoData> mPhotoDatas = new List<PhotoData>();
    private List<PhotoAlbumEntry> mAlbumEntries = new List<PhotoAlbumEntry>();
    [SerializeField]
    private Canvas mCanvas;
    [SerializeField]
    private GameObject m_PhotoAlbumEntryPrefab;
    [SerializeField]
    private GameObject m_PhotoAlbumEntriesContainer;

    #region Main photo references
    [SerializeField]
    private Image m_MainPhotoSprite;
    [SerializeField]
    private TMP_Text m_MainPhotoBird;
    [SerializeField]
    private TMP_Text m_MainPhotoDate;
    [SerializeField]
    private TMP_Text m_MainPhotoDirection;
    [SerializeField]
    private TMP_Text m_MainPhotoDistance;
    [SerializeField]
    private TMP_Text m_MainPhotoVisibility;
    [SerializeField]
    private TMP_Text m_AddionalBirds;
    [SerializeField]
    private TMP_Text m_MainPhotoTotal;

    /// <summary>
    /// Static, so it is shared by every manager and every entry; the first Start to run creates it
    /// and each manager adds its own listener.
    /// </summary>
    public static UnityEvent<PhotoData> PhotoSelectedEvent;
    #endregion

    [SerializeField] private UIList photoList;

    void Start()
    {
        Users.GetLoggedInUser();
        if (PhotoSelectedEvent == null)
            PhotoSelectedEvent = new UnityEvent<PhotoData>();
        PhotoSelectedEvent.AddListener(OnPhotoSelected);
    }

    public void Show(bool toggleValue)
    {
        if (toggleValue)
        {
            mCanvas.enabled = true;
            // mPhotoDatas works as a set of what is already listed: it uses reference equality on
            // PhotoData, so calling Show(true) twice while open adds rows only for photos not yet
            // shown.
            foreach (PhotoData photoData in PlayerDataManager.Instance.GetLocalPlayer().GetPlayerAlbumData())
            {
                if (!mPhotoDatas.Contains(photoData))
                {
                    var go = Instantiate(m_PhotoAlbumEntryPrefab, m_PhotoAlbumEntriesContainer.transform);
                    PhotoAlbumEntry entry = go.GetComponent<PhotoAlbumEntry>();
                    // Init loads the file and assigns PhotoTexture, which OnPhotoSelected later
                    // reads.
                    entry.Init(photoData);
                    mAlbumEntries.Add(entry);
                    mPhotoDatas.Add(photoData);
                }
            }
        }
        else
        {
            mCanvas.enabled = false;
            // Clearing both lists means the next Show(true) rebuilds every row from the player's
            // current album data.
            ClearEntries();
        }

    }

    void ClearEntries()
    {
        foreach (var item in mAlbumEntries)
        {
            Destroy(item.gameObject);
        }

        mAlbumEntries.Clear();
        mPhotoDatas.Clear();
    }

    private void OnPhotoSelected(PhotoData data)
    {
        // The pivot is the centre and the rect covers the whole texture.
        m_MainPhotoSprite.sprite = Sprite.Create(data.PhotoTexture, new Rect(0, 0, data.PhotoTexture.width, data.PhotoTexture.height), new Vector2(0.5f, 0.5f));
        m_MainPhotoBird.text = data.GetMainBirdName();
        m_MainPhotoDate.text = data.Date_Taken;

        // A photo from the save has no score (it is not saved): its score lines stay empty.
        if (!data.MainBirdScores())
        {
            m_MainPhotoDirection.text = m_MainPhotoDistance.text = m_MainPhotoVisibility.text = m_AddionalBirds.text = m_MainPhotoTotal.text = "";
            return;
        }

        m_MainPhotoDirection.text = data.PhotoScore.MainBirdScore.Direction.ToString();
        m_MainPhotoDistance.text = data.PhotoScore.MainBirdScore.DistFromCenter.ToString();
        m_MainPhotoVisibility.text = data.PhotoScore.MainBirdScore.NumPointsInFrameScore.ToString();
        // The sum of TotalScore over every bird that is not the main one.
        m_AddionalBirds.text = data.PhotoScore.GetOtherBirdsScore().ToString();
        // The main bird's value from ScoreManager plus the other birds' sum.
        m_MainPhotoTotal.text = data.PhotoScore.GetFinalScore().ToString();
    }
}

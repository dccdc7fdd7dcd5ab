/*
 * Album menu. When shown, and whenever the local player takes a photo, it rebuilds the list of
 * album buttons from the player's album and shows the first photo in the detail view. Clicking a
 * row calls HandleDisplayPhotoDetail, which passes non-null photos on to the detail view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Menu_Album : MenuBase
{
    [Header("Menu Album")]
    [SerializeField] private View_Photo display_PhotoDetail;
    [SerializeField] private UIList m_list;

    [SerializeField] private Button_PhotoAlbum buttonPrefab;

    void Start()
    {
        // The listener is a lambda, so it stays attached. If there is no local player at Start,
        // only the refresh on show applies.
        PlayerDataManager.Instance.GetLocalPlayer()?.GetCallbackManager().OnPhotoTaken.AddListener((PhotoData photodata) =>
        {
            Setup();
        });

        onShown.AddListener(Setup);
    }

    public void Setup()
    {
        // A coroutine cannot start on an inactive object, so photos taken while the menu is hidden
        // appear on the next show.
        if (!isActiveAndEnabled)
        {
            return;
        }

        StartCoroutine(AlbumRoutine());
    }

    IEnumerator AlbumRoutine()
    {
        yield return null;
        
        List<PhotoData> data = PlayerDataManager.Instance.GetLocalPlayer().GetPlayerAlbumData();

        m_list.PopulateList<PhotoData, Button_PhotoAlbum>(data, buttonPrefab.gameObject, HandleDisplayPhotoDetail);

        if (data.Count > 0)
        {
            // With an empty album, the detail view keeps the photo it showed before.
            HandleDisplayPhotoDetail(data[0]);
        }
    }

    public void HandleDisplayPhotoDetail(PhotoData target)
    {
        if (target == null)
        {
            return;
        }
        display_PhotoDetail.UpdateVisuals(target);
    }
}

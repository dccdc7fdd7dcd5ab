/*
 * Album list row for a photo. SetData stores the photo and the click callback, then draws the
 * photo through the photo view. A button click passes the stored photo to the callback, and
 * ClearData drops both.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Button_PhotoAlbum : MonoBehaviour, IUIListElement<PhotoData>
{
    private PhotoData photoData;

    [SerializeField] private View_Photo view_Photo;
    public Action<PhotoData> OnPictureSelected;
    
    [SerializeField] private Button button;


    private void Awake()
    {
        // Replaces any serialized button with the first Button found on this object or its
        // children; if there is none, clicks are not wired.
        button = GetComponentInChildren<Button>();

        if (button)
        {
            button.onClick.AddListener(HandlePress);
        }
    }

    private void HandlePress()
    {
        OnPictureSelected?.Invoke(photoData);
    }

    public void UpdateVisuals()
    {
        // With no photo set, the view keeps whatever it showed last.
        if (photoData == null)
        {
            return;
        }
        
        view_Photo.UpdateVisuals(photoData);
    }
    
    public void SetData(PhotoData data, Action<PhotoData> onClick = null)
    {
        photoData = data;
        OnPictureSelected = onClick;

        UpdateVisuals();
    }

    public void ClearData()
    {
        photoData = null;
        OnPictureSelected = null;
    }
}

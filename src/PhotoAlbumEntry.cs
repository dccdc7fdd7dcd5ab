using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One album row: loads a saved photo from disk into a sprite and reports clicks to the album
/// manager.
/// </summary>
public class PhotoAlbumEntry : MonoBehaviour
{
    [SerializeField]
    private Image m_PhotoImage;
    [SerializeField]
    private TMP_Text m_PhotoDate;
    [SerializeField]
    private TMP_Text m_PhotoBirdName;

    private PhotoData mPhotoData;
    private Sprite mSprite;


    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void Init(PhotoData photoData)
    {
        mPhotoData = photoData;
        LoadImage();
    }

    /// <summary>
    /// Reads the file synchronously; a photo whose file is missing keeps a blank image.
    /// </summary>
    private void LoadImage()
    {
        // The width and height are placeholders; LoadImage resizes the texture to the decoded
        // image.
        Texture2D temp = new Texture2D(mPhotoData.PhotoWidth, mPhotoData.PhotoHeight);
        if (File.Exists(mPhotoData.FilePath))
        {
            byte[] bytes = File.ReadAllBytes(mPhotoData.FilePath);
            temp.LoadImage(bytes);
        }
        m_PhotoImage.sprite = mSprite = Sprite.Create(temp, new Rect(0, 0, temp.width, temp.height), new Vector2(0.5f, 0.5f));

        m_PhotoDate.text = mPhotoData.Date_Taken;

        // Caches the texture on the shared PhotoData so the main view can build its sprite without
        // reading the file again.
        mPhotoData.PhotoTexture = temp;
    }

    // The row's sprite and texture go with it; the photo reads its file again where it is shown next.
    void OnDestroy()
    {
        if (!mSprite) return;
        Destroy(mSprite.texture);
        Destroy(mSprite);
    }

    public void PhotoSelected()
    {
        // Requires PhotoAlbumManager.Start to have created the static event first, otherwise this
        // throws.
        PhotoAlbumManager.PhotoSelectedEvent.Invoke(mPhotoData);
    }
}

/*
 * Networked camera component that holds the pivot, render camera, body and feed-display references
 * and exposes them through read-only properties. It also declares the photo budget, the captured
 * texture, the list of birds in frame and a depletion event.
 */
using UnityEngine;
using UnityEngine.UI;
using Fusion;
using System.Collections.Generic;
using UnityEngine.Events;

public class PhotoCamera: NetworkBehaviour
{
    [SerializeField] private UnityEvent OnPhotosDepleted;

    protected Texture2D mTexture;

    private List<Bird> mBirdsInFrame = new List<Bird>();

    protected int mPhotosLeft;
    protected int mTotalAvailablePhotos;

    [Header("Modifiable Component References")]
    [SerializeField] public Vector3 cameraOffset;
    [SerializeField] private Transform cameraPivot;
    /// <summary>
    /// The render camera and the feed image are protected, so subclasses can use them directly.
    /// </summary>
    [SerializeField] protected Camera m_RenderCamera;
    [SerializeField] private Transform bodyObject;
    [SerializeField] protected RawImage cameraFeedDisplayImage;

    #region Public Variables
    [HideInInspector] public Transform CameraPivot
    {
        get { return cameraPivot; }
    }

    [HideInInspector] public Camera CameraObject
    {
        get { return m_RenderCamera; }
    }

    [HideInInspector] public Transform CameraBody
    {
        get { return bodyObject; }
    }

    [HideInInspector] public RawImage DisplayTextureImage
    {
        get { return cameraFeedDisplayImage; }
    }
    #endregion
}

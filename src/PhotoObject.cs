/*
 * A networked printed photo that a player can grab. Init stores the PhotoData, copies the star
 * count and the main bird's rarity into networked fields, and redraws the view. PhotoPrintAnimate
 * slides the photo out with haptics. Releasing it starts a tween that ends in a despawn. The
 * state-authority peer streams the picture's bytes through the inherited Send, and each receiver
 * rebuilds a texture in OnDataChunkReceived and redraws with the networked star count. isHeld and
 * _isPrinting together decide whether the album tween may start.
 */
using DG.Tweening;
using Fusion;
using Fusion.Addons.DataSyncHelpers;
using Oculus.Interaction;
using System.Collections;
using System.Linq;
using Unity.Profiling;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.XR;

public class PhotoObject : StreamSynchedBehaviour, IGrabbable
{
    /// <summary>
    /// The RenderTexture provided by the IRenderTextureProvider for transmission.
    /// </summary>
    public RenderTexture TargetRenderTexture
    {
        get
        {
            // Returns null while no provider is assigned; in that case SaveRenderTexturePixels
            // reads the pixels into mTexture instead.
            return renderTextureProvider == null ? null : renderTextureProvider.RenderTexture;
        }
    }

    [HeaderAttribute("Animation Specific stuff")]
    [SerializeField] private float _timeToMove = 1f;
    [SerializeField] private Ease ease = Ease.OutSine;
    /// <summary>
    /// Local-space end point of the print slide, 0.01 units above the parent's origin.
    /// </summary>
    [SerializeField] private Vector3 _finalPosition = Vector3.up * .01f;
    [SerializeField] private float _timeToDespawn = 2f;

    /// <summary>
    /// Scale and offset applied by the in-place blit in SaveRenderTexturePixels; the defaults (1,1)
    /// and (0,0) leave the image unchanged.
    /// </summary>
    [SerializeField] private Vector2 renderTextureCopyScale = new Vector2(1f, 1f);
    [SerializeField] private Vector2 renderTextureCopyOffset = new Vector2(0f, 0f);

    [SerializeField] private bool sendToAlbumOnRelease = true;

    public RawImage Photo;
    public string BirdName;
    public string Description;

    public PhotoData mPhotoData;
    private Texture2D mTexture;

    /// <summary>
    /// Networked so every peer reads the same values; the ushort casts in Init wrap any value
    /// outside 0 to 65535.
    /// </summary>
    [Networked] public ushort n_stars { get; set; }
    [Networked] public ushort n_feathers { get; set; }
    [Networked] public NetworkString<_64> n_birdname { get; set; }

    [SerializeField] private View_Photo view_Photo;

    [Header("Photo Streaming Stuff")]
    private IRenderTextureProvider renderTextureProvider;

    [SerializeField] private MeshRenderer photoRenderer;
    [SerializeField] private Material actualPictureMaterial;


    [Header("VR interactions")]
    [SerializeField] private bool isHeld = false;
    [SerializeField] private bool _isPrinting = false;
    [SerializeField] private GrabInteractable grabbable;

    static readonly ProfilerMarker marker_SetText = new ProfilerMarker(ProfilerCategory.Scripts, "PhotoObject.SetText");
    static readonly ProfilerMarker marker_Encode = new ProfilerMarker(ProfilerCategory.Scripts, "PhotoObject.EncodeToPNG");

    private Tween spawnTween;
    public UnityEvent OnPrintingCompleted;

    NetworkRunner netRunnerRef;

    public void Init(PhotoData photoData)
    {
        this.mPhotoData = photoData;
        this.mTexture = photoData.PhotoTexture;
        this.n_stars = (ushort)photoData.Stars;
        this.n_feathers = (ushort)photoData.GetMainBirdRarity();

        SetPictureVisuals();
    }

    public void PhotoPrintAnimate()
    {
        // While this is set, GoToAlbum refuses to start and SetHeld knows to cancel the slide.
        _isPrinting = true;

        StartCoroutine(PrintHapticsRoutine(_timeToMove));

        // On completion, HandleAnimationComplete clears _isPrinting and raises
        // OnPrintingCompleted.
        spawnTween = transform.DOLocalMove(_finalPosition, _timeToMove).SetEase(ease).OnComplete(HandleAnimationComplete);
    }

    private IEnumerator PrintHapticsRoutine(float duration)
    {
        // Only the state-authority peer pulses its controller.
        if (!HasStateAuthority)
        {
            yield break;
        }

        float interval = 0.05f;
        // Example: duration 1 with a 0.05 interval gives about 20 right-hand impulses of strength
        // 0.1, each 0.05 s long.
        for (float elapsed = 0f; elapsed < duration; elapsed += interval)
        {
            HapticsHelper.SendImpulse(0.1f, interval, InputDeviceRole.RightHanded);

            yield return new WaitForSeconds(interval);
        }



        yield break;
    }



    public void SetPictureVisuals()
    {
        view_Photo.UpdateVisuals(mPhotoData);
    }

    public void TransmitTextureData(Texture2D textureData)
    {
        // Only the authority sends; the other peers rebuild the image in OnDataChunkReceived.
        if (Object.HasStateAuthority)
        {
            //server does not need to do this, this data is for the clients to receive the texture.
            byte[] data = ByteArrayTools.TextureData(textureData);

            Send(data);

            Debug.Log(string.Format("SetPictureTexture => Send {0} bytes", data.Length));
        }
    }

    public override void OnDataChunkReceived(byte[] data, PlayerRef source, float time)
    {
        Debug.Log($"[{Object.Id}] Image received " + data.Length);

        Debug.Log(string.Format("[{0}] Data chunk recieved", GetType()), this);
        base.OnDataChunkReceived(data, source, time);

        Texture2D tex = null;

        // create texture
        if (tex == null)
            tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);

        // fill with the data
        ByteArrayTools.FillTexture(ref tex, data);

        // Only Stars is filled from networked state before the view redraws this received photo.
        PhotoData pData = new PhotoData(tex);

        // assign StarCount
        pData.Stars = n_stars;


        view_Photo.UpdateVisuals(pData);


    }

#pragma warning disable CS0618 // Type or member is obsolete
    [System.Obsolete]
    public void SetPictureTexture(RenderTexture renderTexture)
    {
        if (Object.HasStateAuthority)
        {
            // The capture runs once; later calls do nothing until ResetTexture clears mTexture.
            if (mTexture == null)
            {
                SaveRenderTexturePixels(renderTexture);

                //server does not need to do this, this data is for the clients to receive the texture.
                byte[] data = ByteArrayTools.TextureData(renderTexture);

                Send(data);

                // Send has already run by now, so this branch only chooses which log message
                // prints.
                netRunnerRef = Runner;

                Debug.Log(string.Format("[{0}] Instances {1}, Active Players: {2}", GetType(), NetworkRunner.Instances.Count, netRunnerRef.ActivePlayers.Count()), this);

                if (netRunnerRef != null && netRunnerRef.ActivePlayers.Count() > 1)
                {
                    Debug.Log(string.Format("SetPictureTexture => Send {0} bytes", data.Length));
                }
                else
                {
                    Debug.Log(string.Format("[{0}] Not sending, players : {1}, Session info {2}", GetType(), netRunnerRef.ActivePlayers.Count(), netRunnerRef.ActivePlayers.Count()), this);
                }
            }
        }
    }
#pragma warning restore CS0618 // Type or member is obsolete
    

    /// <summary>
    /// Copy 
    /// </summary>
    [System.Obsolete]
    private void SaveRenderTexturePixels(RenderTexture sourceRenderTexture)
    {
        // Destroys any earlier copy first so that only one texture is kept.
        ResetTexture();



        // The source is copied with the scale and offset into a temporary texture and then copied
        // back, so the source render texture itself is modified.
        RenderTexture temporaryRenderTexture = RenderTexture.GetTemporary(sourceRenderTexture.descriptor);

        Graphics.Blit(sourceRenderTexture, temporaryRenderTexture, renderTextureCopyScale, renderTextureCopyOffset);
        Graphics.Blit(temporaryRenderTexture, sourceRenderTexture);

        RenderTexture.ReleaseTemporary(temporaryRenderTexture);

        if (TargetRenderTexture != null)
        {
            // Copy the RenderTexture.
            Graphics.Blit(sourceRenderTexture, TargetRenderTexture);
        }
        else
        {
            // A mip chain is requested; Apply uploads the pixels and rebuilds the mips.
            mTexture = new Texture2D(sourceRenderTexture.width, sourceRenderTexture.height, TextureFormat.RGBA32, mipChain: true);

            // ReadPixels reads from the active render texture, so the source is made active and
            // the previous one is restored afterwards.
            RenderTexture previousRenderTexture = RenderTexture.active;
            RenderTexture.active = sourceRenderTexture;

            mTexture.ReadPixels(new Rect(0, 0, sourceRenderTexture.width, sourceRenderTexture.height), 0, 0);
            mTexture.Apply();

            RenderTexture.active = previousRenderTexture;
        }
    }

    public void ResetTexture()
    {
        //if texture already exsists, destroy it
        if (mTexture)
        {
            // Destroy takes effect at the end of the frame, so the field is cleared at once to
            // keep later code from seeing the old texture.
            Destroy(mTexture);
        }

        mTexture = null;
    }

    public void SetHeld(bool isHeld)
    {
        this.isHeld = isHeld;

        if (isHeld)
        {
            // Grabbing during the print slide stops the tween, detaches the photo from its parent
            // and clears printing, so a later release can send it to the album.
            if ((spawnTween != null && spawnTween.active) || _isPrinting)
            {
                spawnTween.Kill();

                transform.parent = null;

                _isPrinting = false;
            }
        }
        else
        {
            // Releasing the photo starts the album tween when this option is on.
            if (sendToAlbumOnRelease)
            {
                GoToAlbum();
            }
        }
    }

    public bool IsHeld()
    {
        return isHeld;
    }

    public void GoToAlbum()
    {
        // Only the authority runs the tween, because it ends in Runner.Despawn.
        if (!HasStateAuthority)
        {
            return;
        }

        // The photo is detached before the checks below, so even a refused call leaves it
        // unparented.
        transform.parent = null;

        if (isHeld || _isPrinting)
        {
            return;
        }

        // The punch vector is 1.05 times the current scale, so a scale of 1 swells towards about
        // 2.05 before settling back.
        transform.DOPunchScale(transform.localScale * 1.05f, _timeToDespawn, 1, 1f);
        // Moves to the world origin over _timeToDespawn (2 s by default) with an InBack ease, then
        // despawns.
        transform.DOMove(Vector3.zero, _timeToDespawn).SetEase(Ease.InBack).OnComplete(HandleDespawnAnimationEnd);
    }

    private void HandleAnimationComplete()
    {
        _isPrinting = false;

        OnPrintingCompleted.Invoke();
    }

    private void HandleDespawnAnimationEnd()
    {
        // Listeners are dropped before the despawn so that none of them outlives the object.
        OnPrintingCompleted.RemoveAllListeners();

        Runner.Despawn(GetComponent<NetworkObject>());
    }

}

/*
 * A consumable that refills a camera's photos when the camera enters its trigger. It then reports
 * the use for the local player and shrinks away before destroying itself.
 */
using AYellowpaper.SerializedCollections;
using DG.Tweening;
using Oculus.Interaction;
using UnityEngine;

public class CameraRefill : ConsumableItem, IConsumable
{
    [SerializeField]
    private int _refillThreshold = 10;
    [SerializeField]
    private GrabInteractable grabInteractable;
    [SerializeField]
    private SnapInteractor snapInteractor;
    private bool _used;
    private void Awake()
    {
        grabInteractable = GetComponent<GrabInteractable>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.TryGetComponent<HandheldCamera>(out var camera))
        {
            Debug.Log(string.Format($"[{GetType()}] AttemptRefil {other.transform.name}"), other.transform);
            // Strictly below the threshold. Example: with the default 10, a camera holding 9
            // photos refills and one holding 10 does not.
            // A refill already used up (shrinking away) refills nothing more.
            if (!_used && camera.GetRemainingPhotos() < _refillThreshold)
            {
                camera.RefillPhotos();
                Use();
            }
        }
    }

    private void DespawnRoutine()
    {
        if (grabInteractable)
        {
            // Any hands grabbing the item are released first so nothing keeps holding the
            // shrinking object.
            foreach (var inter in grabInteractable.Interactors)
            {
                inter.ForceRelease();
            }
        }

        // Scales to zero over one second with a back ease, and destroys the GameObject only when
        // the tween completes.
        transform.DOScale(Vector3.zero, 1f).SetEase(Ease.InBack).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }

    public void Use()
    {
        // This is set before the one-second shrink so further trigger contacts during the shrink
        // are ignored.
        _used = true;
        PlayerDataManager.Instance.GetLocalPlayer().UseConsumable(unlockableItem);
        DespawnRoutine();
    }
}

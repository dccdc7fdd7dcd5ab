using UnityEngine;

/// <summary>
/// Lightweight follow camera for dev gyms/test scenes.
/// Simple lerp to a target transform with a fixed offset.
/// </summary>
[DisallowMultipleComponent]
public class GymCameraController : MonoBehaviour
{
    [Header("Defaults")]
    public Vector3 defaultOffset = new Vector3(0f, 2.5f, -6f);
    public float positionSmooth = 8f;
    public float rotationSmooth = 10f;

    [Header("State (read-only)")]
    [SerializeField] private Transform _target;
    [SerializeField] private bool _isFollowing;

    private Vector3 _offset;
    private bool _settled;

    /// <summary>Singleton-ish helper (handy for gym scripts).</summary>
    public static GymCameraController Instance { get; private set; }

    /// <summary>
    /// A second controller destroys its whole GameObject, not just the component.
    /// </summary>
    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        _offset = defaultOffset;
    }

    private void LateUpdate()
    {
        if (_target == null) return;

        // If we are following, update position every frame smoothly
        if (_isFollowing)
        {
            UpdateCameraTowards(_target.position, continuousPosition: true);
            return;
        }

        // Otherwise: one-shot “focus” – move then stop adjusting position, but keep rotating
        UpdateCameraTowards(_target.position, continuousPosition: false);
    }

    private void UpdateCameraTowards(Vector3 targetPos, bool continuousPosition)
    {
        Vector3 desiredPos = targetPos + _offset;

        if (continuousPosition)
        {
            // Follow smoothly every frame
            transform.position = Vector3.Lerp(transform.position, desiredPos, Time.deltaTime * positionSmooth);
        }
        else if (!_settled)
        {
            // Click-focus: lerp a bit then settle
            transform.position = Vector3.Lerp(transform.position, desiredPos, Time.deltaTime * positionSmooth);

            // Once we’re close enough, stop changing position so the user can orbit/read
            float distSqr = (transform.position - desiredPos).sqrMagnitude;
            // A squared distance of 0.01 means within 0.1 units. At that point the camera snaps
            // onto the exact spot.
            if (distSqr < 0.01f)
            {
                transform.position = desiredPos;
                _isFollowing = false;
                _settled = true;
            }
        }

        // Always keep looking at the target (so movement / orbiting still tracks it)
        Vector3 dir = targetPos - transform.position;
        // Skips the look rotation when the camera sits on the target, where LookRotation has no
        // direction.
        if (dir.sqrMagnitude > 0.0001f)
        {
            var desiredRot = Quaternion.LookRotation(dir.normalized, Vector3.up);
            transform.rotation = Quaternion.Slerp(transform.rotation, desiredRot, Time.deltaTime * rotationSmooth);
        }
    }

    /// <summary>
    /// One-shot focus on a bird: camera lerps toward a position and then stops
    /// adjusting position (so you can freely move/orbit around the bird).
    /// </summary>
    public void Focus(Transform target, Vector3? offsetOverride = null)
    {
        _target = target;
        _isFollowing = false;
        _settled = false;
        // A null override resets the offset to the default instead of keeping the previous one.
        _offset = offsetOverride ?? defaultOffset;
    }

    /// <summary>
    /// Continuous follow (if you ever want it again) – keeps updating position
    /// every frame with the same offset. Not used by the click-to-focus flow.
    /// </summary>
    public void Follow(Transform target, Vector3? offsetOverride = null)
    {
        _target = target;
        _isFollowing = true;
        _offset = offsetOverride ?? defaultOffset;
    }

    /// <summary>Clear target and stop orbiting (optional – handy for UI buttons).</summary>
    public void ClearTarget()
    {
        _target = null;
        _isFollowing = false;
    }
}

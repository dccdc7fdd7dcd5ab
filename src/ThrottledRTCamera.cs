using System.Collections;
using UnityEngine;
using UnityEngine.Rendering; // for SRP detection

/// <summary>
/// Keeps the camera disabled and renders it on demand so a render texture updates less often than
/// the display.
/// </summary>
public class ThrottledRTCamera : MonoBehaviour
{
    public enum UpdateMode { EveryFrame, EveryNFrames, FixedFPS, Manual, Disabled }

    [Header("References")]
    [SerializeField] private Camera sourceCamera;

    [Header("Throttling")]
    [SerializeField] private UpdateMode mode = UpdateMode.EveryNFrames;
    [SerializeField, Min(1)] private int nFrames = 4;           // used if EveryNFrames
    [SerializeField, Min(0.1f)] private float fixedFps = 10f;   // used if FixedFPS

    private bool usingSRP;                 // true for URP/HDRP
    private float nextTime;

    void Reset() { sourceCamera = GetComponent<Camera>(); }

    void Awake()
    {
        if (!sourceCamera) sourceCamera = GetComponent<Camera>();
        if (!sourceCamera) { Debug.LogError("ThrottledRTCamera needs a Camera reference."); enabled = false; return; }

        // Any assigned render pipeline asset means a scriptable pipeline, which does not support
        // the manual Render path used for the built-in pipeline.
        usingSRP = GraphicsSettings.currentRenderPipeline != null;

        // Start in a safe state: let *us* decide renders
        sourceCamera.enabled = (mode == UpdateMode.EveryFrame);
        // Lets FixedFPS render on the first Update.
        nextTime = Time.time;
    }

    void Update()
    {
        switch (mode)
        {
            case UpdateMode.Disabled:
                return;

            case UpdateMode.EveryFrame:
                // Optional: ensure the camera is enabled; if you want native each-frame rendering, just don't call RenderOnce().
                if (!sourceCamera.enabled) sourceCamera.enabled = true;
                return;

            case UpdateMode.EveryNFrames:
                // With nFrames 4, renders on frames 0, 4, 8 and so on, about a quarter of the
                // frame rate.
                if (Time.frameCount % nFrames == 0)
                    RenderOnce();
                break;

            case UpdateMode.FixedFPS:
                if (Time.time >= nextTime)
                {
                    // Scheduled from the current time, so a late frame pushes later renders back
                    // instead of catching up; at 10 fps the gap is at least 0.1 s.
                    nextTime = Time.time + 1f / fixedFps;
                    RenderOnce();
                }
                break;

            case UpdateMode.Manual:
                // Call RenderOnce() externally (e.g., in a UI coroutine).
                break;
        }
    }

    /// <summary>Render exactly one frame into its RT and go back to disabled.</summary>
    public void RenderOnce()
    {
        // Guards against a camera destroyed after Awake.
        if (!sourceCamera) return;

        if (!usingSRP)
        {
            // Built-in: disable, then render() manually once
            bool prev = sourceCamera.enabled;
            // Disabled first so the camera is not also rendered automatically in the same frame.
            sourceCamera.enabled = false;
            sourceCamera.Render();
            // Only EveryFrame leaves the camera enabled after a manual render.
            sourceCamera.enabled = prev && (mode == UpdateMode.EveryFrame);
        }
        else
        {
            // URP/HDRP: enable briefly at end-of-frame so the SRP renders this camera once
            StartCoroutine(RenderOneFrameSRP());
        }
    }

    /// <summary>
    /// The camera stays enabled for the rest of this frame so the pipeline picks it up once, and is
    /// turned off after rendering finishes.
    /// </summary>
    IEnumerator RenderOneFrameSRP()
    {
        sourceCamera.enabled = true;
        yield return new WaitForEndOfFrame();
        // Immediately disable again unless user chose EveryFrame mode
        if (mode != UpdateMode.EveryFrame)
            sourceCamera.enabled = false;
    }

    // Convenient setters (can be wired from UI or other scripts)
    public void SetEveryNFrames(int n) { mode = UpdateMode.EveryNFrames; nFrames = Mathf.Max(1, n); sourceCamera.enabled = false; }
    /// <summary>
    /// The minimum of 0.1 keeps 1/fixedFps finite, at most 10 seconds between renders.
    /// </summary>
    public void SetFixedFps(float fps) { mode = UpdateMode.FixedFPS; fixedFps = Mathf.Max(0.1f, fps); sourceCamera.enabled = false; }
    public void SetManual() { mode = UpdateMode.Manual; sourceCamera.enabled = false; }
    public void SetEveryFrame() { mode = UpdateMode.EveryFrame; sourceCamera.enabled = true; }
    /// <summary>
    /// The only setter that checks for a missing camera; the others assume it is assigned.
    /// </summary>
    public void SetDisabled() { mode = UpdateMode.Disabled; if (sourceCamera) sourceCamera.enabled = false; }
}

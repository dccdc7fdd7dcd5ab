/*
 * Drives a world-space radio built from a looping 3D static source, a music source fed from a
 * RadioPlaylist, and a one-shot SFX source, switched by an Input System action. SetPower stores
 * the power flag, plays the on/off click and restarts the FadePower coroutine, which cross-fades
 * the volumes and starts or stops music, then refreshes a renderer-based indicator. Each frame,
 * Update pauses music beyond activeRadius of the listener, resumes it back in range, and advances
 * through _order when a track finishes. _order is a sequential or shuffled list of playlist
 * indices walked by _cursor. Indicator colour and texture fade in their own coroutine, and an
 * optional flicker coroutine scales the colour while On.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class RadioController : MonoBehaviour
{
    [Header("Audio Sources (on this GameObject or children)")]
    [SerializeField] private AudioSource staticSource;
    [SerializeField] private AudioSource musicSource;
    [SerializeField] private AudioSource sfxSource;

    [Header("Clips")] 
    [SerializeField] private AudioClip radioOnSfx;
    [SerializeField] private AudioClip radioOffSfx;
    /// <summary>
    /// Both SFX volumes are clamped to 0–1 again at play time.
    /// </summary>
    [Range(0f, 1f)][SerializeField] private float sfxOnVolume = 0.9f;
    [Range(0f, 1f)][SerializeField] private float sfxOffVolume = 0.9f;
    [SerializeField] private LoopMode loopMode = LoopMode.All;

    [Header("Playlist")]
    [SerializeField] private RadioPlaylist playlist;

    [Header("Behavior")]
    [Range(0f, 1f)][SerializeField] private float staticVolumeOn = 0.15f;
    [Range(0f, 1f)][SerializeField] private float staticVolumeOff = 0f;
    [Range(0f, 1f)][SerializeField] private float musicVolume = 0.6f;
    /// <summary>
    /// Milliseconds: FadePower divides this by 1000, so the default 200 gives a 0.2 s fade.
    /// </summary>
    [SerializeField] private float fadeMs = 200f;
    [SerializeField] private bool startPoweredOn = false;

    [Header("Distance Suspend (optional)")]
    [SerializeField] private float activeRadius = 25f;
    [SerializeField] private Transform listener;

    [Header("Input")]
    [SerializeField] private InputActionReference toggleAction;
    /// <summary>
    /// When set, toggles are ignored while _playerInRange is false; the trigger callbacks only
    /// update that flag when triggerForRange is also assigned.
    /// </summary>
    [SerializeField] private bool requirePlayerInRange = false;
    [SerializeField] private Collider triggerForRange;

    [Header("Indicator (Stylized Unlit)")]
    [Tooltip("Renderer that uses an Unlit material (URP Unlit or BiRP Unlit).")]
    [SerializeField] private Renderer indicatorRenderer;
    [Tooltip("Color applied to unlit material (URP: _BaseColor, BiRP: _Color).")]
    [SerializeField] private Color onColor = new Color(0.15f, 0.95f, 0.2f, 1f);
    [SerializeField] private Color idleColor = new Color(0.05f, 0.25f, 0.05f, 1f);
    [SerializeField] private Color offColor = new Color(0.0f, 0.0f, 0.0f, 1f);
    [Tooltip("Fade time for indicator color swap.")]
    [SerializeField] private float indicatorFadeMs = 120f;
    [Tooltip("Optional: textures for ON/OFF (URP: _BaseMap, BiRP: _MainTex). Leave null to skip.")]
    [SerializeField] private Texture2D onTexture;
    [SerializeField] private Texture2D offTexture;

    [Header("Indicator Flicker (optional)")]
    [SerializeField] private bool flickerEnabled = false;
    [Tooltip("While 'On', the indicator brightness will randomly pulse within this range.")]
    [SerializeField] private Vector2 flickerIntensityRange = new Vector2(0.85f, 1.15f);
    [Tooltip("New random target picked every X seconds (min/max).")]
    [SerializeField] private Vector2 flickerIntervalRange = new Vector2(0.05f, 0.25f);
    [Tooltip("How quickly it interpolates to the next random target.")]
    [SerializeField] private float flickerLerpSpeed = 12f;

    private bool _powered;
    /// <summary>
    /// Starts true so the toggle works before any trigger event arrives.
    /// </summary>
    private bool _playerInRange = true;

    private Coroutine _fadeRoutine;
    private Coroutine _indicatorRoutine;
    private Coroutine _flickerRoutine;

    // Internal order of track indices
    private int _cursor = -1;
    /// <summary>
    /// Holds each playlist index once, in play order; _cursor points at the current entry, and -1
    /// means nothing has been taken from this order yet.
    /// </summary>
    private readonly List<int> _order = new List<int>();

    /// <summary>
    /// Both URP and built-in pipeline property IDs are cached once, because the material helpers
    /// write whichever ones the material exposes.
    /// </summary>
    private static readonly int _BaseColorID = Shader.PropertyToID("_BaseColor");
    private static readonly int _ColorID = Shader.PropertyToID("_Color");
    private static readonly int _BaseMapID = Shader.PropertyToID("_BaseMap");
    private static readonly int _MainTexID = Shader.PropertyToID("_MainTex");

    private void OnEnable()
    {
        if (toggleAction != null && toggleAction.action != null)
        {
            // Subscribing here and unsubscribing in OnDisable keeps exactly one handler attached
            // across enable/disable cycles.
            toggleAction.action.performed += OnTogglePerformed;
            toggleAction.action.Enable();
        }
    }

    private void OnDisable()
    {
        if (toggleAction != null && toggleAction.action != null)
        {
            toggleAction.action.performed -= OnTogglePerformed;
            toggleAction.action.Disable();
        }
    }

    private void Start()
    {
        // Auto-detect listener if not given
        if (listener == null)
        {
            // Prefers the scene's AudioListener and falls back to the main camera; if neither
            // exists listener stays null, and Update then skips both distance and track-end
            // handling.
            var al = FindFirstObjectByType<AudioListener>();
            listener = al ? al.transform : Camera.main?.transform;
        }

        // Configure sources
        if (staticSource)
        {
            staticSource.spatialBlend = 1f; // 3D, so VR walk-by is nice
            staticSource.loop = true;
            staticSource.dopplerLevel = 0f;
            if (!staticSource.isPlaying)
            {
                staticSource.Play();
            }
        }
        if (musicSource)
        {
            musicSource.spatialBlend = 1f;
            // Music does not loop by itself: Update detects the end of a track, and HandleTrackEnd
            // chooses between a repeat and the next entry.
            musicSource.loop = false;
            musicSource.dopplerLevel = 0f;
            musicSource.playOnAwake = false;
        }
        if (sfxSource)
        {
            sfxSource.playOnAwake = false;
        }
        // Build initial order and apply power state
        BuildOrder();
        // Power is applied instantly and silently at startup, so no click plays and the volumes
        // land on their targets in the first fade step.
        SetPower(startPoweredOn, instant: true, suppressSfx: true);
        // This replaces the non-immediate indicator fade that SetPower's RefreshIndicator just
        // started. When starting on, HasPlayableClip already reflects FadePower's first step,
        // which ran synchronously inside StartCoroutine and may have assigned a clip.
        ApplyIndicator(startPoweredOn ? (HasPlayableClip() ? IndicatorMode.On : IndicatorMode.Idle) : IndicatorMode.Off, immediate: true);
    }

    private void Update()
    {
        // Suspend music when far away (optional optimization)
        if (!listener)
            return;

        // For example, with activeRadius 25, a listener 30 units away pauses playing music.
        bool inRange = Vector3.Distance(transform.position, listener.position) <= activeRadius;
        if (inRange || !_powered)
        {
            // Resume a track that was suspended while out of range
            if (_powered && musicSource && musicSource.clip && musicSource.time > 0f && !musicSource.isPlaying)
            {
                musicSource.UnPause();
            }
        }
        else
        {
            if (musicSource && musicSource.isPlaying)
            {
                musicSource.Pause();
            }
        }

        // Natural end of track handling
        if (_powered && musicSource && !musicSource.isPlaying && musicSource.clip != null && musicSource.time > 0f)
        {
            if (musicSource.time >= musicSource.clip.length - 0.02f)
            {
                HandleTrackEnd();
            }
        }
    }

    // --- Input System callback ---
    private void OnTogglePerformed(InputAction.CallbackContext ctx)
    {
        if (requirePlayerInRange && !_playerInRange)
            return;

        SetPower(!_powered);
    }

    public void SetPower(bool on, bool instant = false, bool suppressSfx = false)
    {
        _powered = on;
        // Start passes suppressSfx so the initial state makes no click.
        if (!suppressSfx && sfxSource)
        {
            AudioClip clip = on ? radioOnSfx : radioOffSfx;
            float vol = on ? sfxOnVolume : sfxOffVolume;
    
            if (clip)
                sfxSource.PlayOneShot(clip, Mathf.Clamp01(vol));
        }
        // Stopping the previous fade leaves a single coroutine writing volumes, and the new fade
        // starts from whatever levels the interrupted one reached.
        if (_fadeRoutine != null)
            StopCoroutine(_fadeRoutine);

        _fadeRoutine = StartCoroutine(FadePower(on, instant));
        // This runs after FadePower's first synchronous step, so the indicator is chosen once a
        // track has been started.
        RefreshIndicator();
    }

    private IEnumerator FadePower(bool on, bool instant)
    {
        // The tiny instant duration means one lerp step normally reaches the targets.
        float dur = instant ? 0.0001f : fadeMs / 1000f;
        float t = 0f;

        // Start music if turning on
        if (on && musicSource && (musicSource.clip == null || !musicSource.isPlaying))
        {
            PlayNextTrack();
        }

        float startStatic = staticSource ? staticSource.volume : 0f;
        float startMusic = musicSource ? musicSource.volume : 0f;

        // Static plays at a quarter of staticVolumeOn while powered; the default 0.15 gives
        // 0.0375.
        float targetStatic = on ? staticVolumeOn * 0.25f : staticVolumeOff;
        float targetMusic = on ? musicVolume : 0f;

        while (t < dur)
        {
            t += Time.deltaTime;
            float a = dur <= 0f ? 1f : Mathf.Clamp01(t / dur);
            if (staticSource) staticSource.volume = Mathf.Lerp(startStatic, targetStatic, a);
            if (musicSource) musicSource.volume = Mathf.Lerp(startMusic, targetMusic, a);
            yield return _wef;
        }

        // If turning off, stop music and clear clip when done
        if (!on && musicSource)
        {
            musicSource.Stop();
            musicSource.clip = null;
        }

        // Ensure exact final values
        if (staticSource) staticSource.volume = targetStatic;
        if (musicSource) musicSource.volume = targetMusic;

        _fadeRoutine = null;
    }

    /// <summary>
    /// A single reusable WaitForEndOfFrame is shared by both fade loops, so no iteration allocates
    /// a new yield instruction.
    /// </summary>
    private WaitForEndOfFrame _wef = new WaitForEndOfFrame();

    private void BuildOrder()
    {
        _order.Clear();
        // With no playlist the order stays empty, and TryAdvanceCursor and PlayCurrentIndex then
        // play nothing.
        if (playlist == null || playlist.tracks == null)
            return;

        for (int i = 0; i < playlist.tracks.Count; i++)
            _order.Add(i);

        if (playlist.shuffle)
        {
            // Fisher–Yates
            for (int i = 0; i < _order.Count; i++)
            {
                // Int Random.Range excludes the upper bound, so j runs from i to Count-1; for
                // Count 3 and i 0, j is 0, 1 or 2. This gives each permutation equal odds.
                int j = UnityEngine.Random.Range(i, _order.Count);
                (_order[i], _order[j]) = (_order[j], _order[i]);
            }
        }

        _cursor = -1; // so next advance starts at 0
    }

    private void HandleTrackEnd()
    {
        // LoopMode.One replays the loaded clip from zero without moving the cursor.
        if (loopMode == LoopMode.One)
        {
            // Restart same track
            if (musicSource && musicSource.clip)
            {
                musicSource.Stop();
                musicSource.time = 0f;
                musicSource.Play();
            }
            RefreshIndicator();
            return;
        }

        // Try advancing
        bool advanced = TryAdvanceCursor();
        if (!advanced)
        {
            // No more tracks (loopMode == None and at end)
            if (musicSource)
            {
                musicSource.Stop();
                // Clearing the clip keeps Update's resume and end checks, which both require a
                // clip, from acting on this source again.
                musicSource.clip = null;
            }
        }
        else
        {
            PlayCurrentIndex();
        }
        RefreshIndicator();
    }

    private void PlayNextTrack()
    {
        // Repeat applies only when a clip is already loaded; with no clip, LoopMode.One falls
        // through and loads the next entry in the order.
        if (loopMode == LoopMode.One && musicSource && musicSource.clip != null)
        {
            musicSource.Stop();
            musicSource.time = 0f;
            musicSource.Play();
            RefreshIndicator();
            return;
        }

        if (!TryAdvanceCursor())
            return;

        PlayCurrentIndex();
        RefreshIndicator();
    }

    private bool TryAdvanceCursor()
    {
        if (playlist == null || playlist.tracks == null || playlist.tracks.Count == 0 || musicSource == null)
            return false;

        // Worked example with 3 tracks and LoopMode.All: after the third track _cursor is 2, and
        // incrementing gives 3, which is past the end. The order is then rebuilt, reshuffled if
        // enabled, and play resumes at entry 0.
        _cursor++;
        // An empty order also counts as exhausted; under LoopMode.All it is rebuilt from the
        // current track list.
        if (_cursor >= _order.Count || _order.Count == 0)
        {
            if (loopMode == LoopMode.All)
            {
                // Rebuild order when wrapping (handles shuffle each cycle)
                BuildOrder();
                // BuildOrder leaves _cursor at -1, so it is set to 0 here because this call itself
                // is the advance.
                _cursor = 0;
            }
            else
            {
                return false; // LoopMode.None and we’re done
            }
        }

        return true;
    }

    private void PlayCurrentIndex()
    {
        if (playlist == null || playlist.tracks == null || _order.Count == 0 || musicSource == null)
            return;

        // The clamp makes a cursor of -1 read the first entry instead of indexing out of range.
        int idx = _order[Mathf.Clamp(_cursor, 0, _order.Count - 1)];
        // idx is checked against the current track count, because BuildOrder read that count only
        // when it ran.
        AudioClip clip = (idx >= 0 && idx < playlist.tracks.Count) ? playlist.tracks[idx] : null;

        if (clip == null)
        {
            // Safety: try next if invalid, unless no slot of the playlist holds a clip
            if (playlist.tracks.Exists(t => t != null))
                PlayNextTrack();
            return;
        }

        // Stopping first and resetting time makes the new clip start from its beginning.
        musicSource.Stop();
        musicSource.clip = clip;
        musicSource.time = 0f;
        musicSource.Play();
    }

    private bool HasPlayableClip()
    {
        // Only checks that a clip is assigned, not that it is playing.
        return musicSource && musicSource.clip != null;
    }

    /// <summary>
    /// Off when unpowered, On when powered with music playing, Idle when powered but silent.
    /// </summary>
    public enum IndicatorMode { Off, Idle, On }

    /// <summary>
    /// None stops after the last entry, All wraps and rebuilds the order, and One repeats the
    /// loaded clip.
    /// </summary>
    public enum LoopMode { None, All, One }

    private void OnTriggerEnter(Collider other)
    {
        // Contacts count only when range checking is on and triggerForRange is assigned; then
        // either that collider or any collider tagged Player sets the flag.
        if (!requirePlayerInRange || triggerForRange == null) return;
        if (other == triggerForRange || other.CompareTag("Player"))
            _playerInRange = true;
    }

    private void OnTriggerExit(Collider other)
    {
        if (!requirePlayerInRange || triggerForRange == null) return;
        if (other == triggerForRange || other.CompareTag("Player"))
            _playerInRange = false;
    }

    // --- Indicator helpers ---

    private void RefreshIndicator()
    {
        IndicatorMode mode;
        if (!_powered)
        {
            mode = IndicatorMode.Off;
        }
        else
        {
            // The mode reflects the music source at the moment of the call; pausing out of range
            // in Update does not call this method.
            mode = (musicSource && musicSource.isPlaying) ? IndicatorMode.On : IndicatorMode.Idle;
        }

        ApplyIndicator(mode, immediate: false);
    }

    private void ApplyIndicator(IndicatorMode mode, bool immediate)
    {
        // switch color/texture
        if (_indicatorRoutine != null) StopCoroutine(_indicatorRoutine);
        _indicatorRoutine = StartCoroutine(FadeIndicatorTo(mode, immediate));

        // flicker only when fully On and enabled
        bool shouldFlicker = flickerEnabled && mode == IndicatorMode.On && indicatorRenderer;
        // Flicker starts once and keeps running through repeated On refreshes; it stops as soon as
        // the mode leaves On.
        if (!shouldFlicker && _flickerRoutine != null)
        {
            StopCoroutine(_flickerRoutine);
            _flickerRoutine = null;
        }
        else if (shouldFlicker && _flickerRoutine == null)
        {
            _flickerRoutine = StartCoroutine(FlickerLoop());
        }
    }

    private IEnumerator FadeIndicatorTo(IndicatorMode mode, bool immediate)
    {
        if (!indicatorRenderer) yield break;

        // Non-immediate fades are floored at 0.0001 s, so a zero or negative indicatorFadeMs
        // cannot cause a division by zero; the default 120 gives 0.12 s.
        float dur = immediate ? 0.0001f : Mathf.Max(0.0001f, indicatorFadeMs / 1000f);

        // Choose target color/texture
        Color targetCol = (mode == IndicatorMode.On) ? onColor : (mode == IndicatorMode.Idle ? idleColor : offColor);
        // On and Idle both use onTexture and Off uses offTexture. A missing texture falls back to
        // the shared material's _BaseMap texture, and the as cast yields null when that texture is
        // not a Texture2D.
        Texture2D targetTex = (mode == IndicatorMode.On) ? (onTexture ?? indicatorRenderer.sharedMaterial.GetTexture(_BaseMapID) as Texture2D)
                          : (mode == IndicatorMode.Idle ? (onTexture ?? indicatorRenderer.sharedMaterial.GetTexture(_BaseMapID) as Texture2D)
                                                        : (offTexture ?? indicatorRenderer.sharedMaterial.GetTexture(_BaseMapID) as Texture2D));

        // .material gives this renderer its own material instance, so colour changes do not reach
        // other renderers that share the asset.
        Material mat = indicatorRenderer.material;

        // Swap texture (if provided)
        if (targetTex) SetMaterialTexture(mat, targetTex);

        // Lerp color
        Color startCol = GetMaterialColor(mat);
        float t = 0f;
        while (t < dur)
        {
            t += Time.deltaTime;
            float a = Mathf.Clamp01(t / dur);
            Color c = Color.Lerp(startCol, targetCol, a);
            SetMaterialColor(mat, c);
            yield return _wef;
        }
        SetMaterialColor(mat, targetCol);
        _indicatorRoutine = null;
    }

    private IEnumerator FlickerLoop()
    {
        // The starting base is the colour at launch, which may still be mid-fade; later intervals
        // switch the base to onColor.
        Material mat = indicatorRenderer.material;
        Color baseColor = GetMaterialColor(mat);

        float currentMul = 1f;
        // With the defaults, each interval lasts 0.05–0.25 s and aims at a brightness multiplier
        // of 0.85–1.15; the float Random.Range includes both ends.
        float targetMul = Random.Range(flickerIntensityRange.x, flickerIntensityRange.y);
        float timer = 0f;
        float targetTime = Random.Range(flickerIntervalRange.x, flickerIntervalRange.y);

        while (true)
        {
            // Pick a new target when time elapses
            timer += Time.deltaTime;
            if (timer >= targetTime)
            {
                timer = 0f;
                targetTime = Random.Range(flickerIntervalRange.x, flickerIntervalRange.y);
                targetMul = Random.Range(flickerIntensityRange.x, flickerIntensityRange.y);
                // Takes the On color, where the color fade ends while the indicator flickers, as
                // the new base; a sample of the material would still include the last multiplier.
                baseColor = onColor;
            }

            // Smoothly approach target multiplier
            currentMul = Mathf.Lerp(currentMul, targetMul, Mathf.Clamp01(flickerLerpSpeed * Time.deltaTime));
            // Each frame, currentMul closes flickerLerpSpeed × deltaTime of the gap to targetMul,
            // which is 12 × 1/60 = 0.2 at 60 fps. Color * float scales alpha along with RGB.
            SetMaterialColor(mat, baseColor * currentMul);

            // The loop yields every frame and has no exit of its own; only ApplyIndicator stops
            // it.
            yield return null;
        }
    }

    // URP Unlit and BiRP Unlit share property names (_BaseColor / _Color, _BaseMap / _MainTex)

    private static void SetMaterialColor(Material mat, Color c)
    {
        if (!mat) return;
        // Both properties are written when present, so a material exposing _BaseColor and _Color
        // keeps them equal.
        if (mat.HasProperty(_BaseColorID)) mat.SetColor(_BaseColorID, c);
        if (mat.HasProperty(_ColorID)) mat.SetColor(_ColorID, c);
    }

    private static Color GetMaterialColor(Material mat)
    {
        if (!mat) return Color.black;
        // _BaseColor is read first. A material with neither property reports white, and a missing
        // material reports black.
        if (mat.HasProperty(_BaseColorID)) return mat.GetColor(_BaseColorID);
        if (mat.HasProperty(_ColorID)) return mat.GetColor(_ColorID);
        return Color.white;
    }

    private static void SetMaterialTexture(Material mat, Texture2D tex)
    {
        if (!mat) return;
        if (tex == null) return;
        if (mat.HasProperty(_BaseMapID)) mat.SetTexture(_BaseMapID, tex);
        if (mat.HasProperty(_MainTexID)) mat.SetTexture(_MainTexID, tex);
    }
}

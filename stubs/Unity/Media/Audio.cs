// Stand-in for the Unity engine's audio (AudioSource, AudioClip, AudioListener): no sound is made; a source keeps its
// playback position on the unscaled clock, so it stops by itself when its clip's length has elapsed (scaled by pitch).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        // Clips are made blank: the host uses this for placeholder audio.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        enum State { Stopped, Playing, Paused }
        [System.NonSerialized] State state;
        [System.NonSerialized] float position, startedAt, oneShotUntil;

        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public float volume { get; set; } = 1f;
        [field: SerializeField] public float pitch { get; set; } = 1f;
        [field: SerializeField] public bool loop { get; set; }
        [field: SerializeField] public bool playOnAwake { get; set; } = true;
        [field: SerializeField] public float spatialBlend { get; set; }
        [field: SerializeField] public float dopplerLevel { get; set; } = 1f;

        static float Now => Time.unscaledTime;
        float Length => clip != null ? clip.length : 0f;

        void OnEnable()
        {
            if (playOnAwake && clip != null) Play();
        }

        void OnDisable() => Stop();

        public bool isPlaying
        {
            get
            {
                Advance();
                return state == State.Playing || Now < oneShotUntil;
            }
        }

        public float time
        {
            get
            {
                Advance();
                return position;
            }
            set
            {
                position = Mathf.Clamp(value, 0f, Length);
                startedAt = Now;
            }
        }

        // Plays from the position set while stopped, otherwise from the start.
        public void Play()
        {
            if (clip == null) return;
            if (state != State.Stopped || position >= Length) position = 0f;
            state = State.Playing;
            startedAt = Now;
        }

        public void Stop()
        {
            state = State.Stopped;
            position = 0f;
            oneShotUntil = 0f;
        }

        public void Pause()
        {
            Advance();
            if (state == State.Playing) state = State.Paused;
        }

        public void UnPause()
        {
            if (state != State.Paused) return;
            state = State.Playing;
            startedAt = Now;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            // volumeScale is ignored because no sound is made, whereas Unity scales the one-shot's
            // loudness by it. A one-shot leaves time and state alone and only keeps isPlaying true
            // for the clip's length divided by pitch: a 2 s clip at pitch 0.5 reads as playing for
            // 4 s.
            if (clip != null && pitch > 0f) oneShotUntil = Mathf.Max(oneShotUntil, Now + clip.length / pitch);
        }

        void Advance()
        {
            if (state != State.Playing) return;
            float now = Now, len = Length;
            position += (now - startedAt) * pitch;
            startedAt = now;
            if (position < len) return;
            if (loop && len > 0f) position %= len;
            else
            {
                position = len;
                state = State.Stopped;
            }
        }
    }
}

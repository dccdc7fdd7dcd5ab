// Stand-in for the Unity engine's animation (Animator, controllers, clips, events): no skeleton is posed. A controller's
// states are its clips, named after them; the Animator keeps the current state, its time and its parameters, and sends
// the clip's animation events to the components on its GameObject as playback passes them.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        // Set by the host when it makes placeholder clips.
        public float length { get; set; }
        public bool isLooping { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    public class RuntimeAnimatorController : Object
    {
        readonly AnimationClip[] clips;

        // The host builds a controller from its clips; each clip is a state of the same name.
        public RuntimeAnimatorController(params AnimationClip[] clips) => this.clips = clips;
        public virtual AnimationClip[] animationClips => clips;
        internal virtual AnimationClip ClipForState(string state) => clips.FirstOrDefault(c => c != null && c.name == state);
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<AnimationClip, AnimationClip> overrides = new Dictionary<AnimationClip, AnimationClip>();

        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) => runtimeAnimatorController = controller;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // Keyed by the name of one of the original controller's clips; an unknown name changes nothing.
        public AnimationClip this[string name]
        {
            get => ClipForState(name);
            set
            {
                var original = runtimeAnimatorController?.ClipForState(name);
                if (original != null) overrides[original] = value;
            }
        }

        public override AnimationClip[] animationClips => runtimeAnimatorController == null ? new AnimationClip[0]
            : runtimeAnimatorController.animationClips.Select(c => c != null && overrides.TryGetValue(c, out var o) && o != null ? o : c).ToArray();

        internal override AnimationClip ClipForState(string state)
        {
            var original = runtimeAnimatorController?.ClipForState(state);
            return original != null && overrides.TryGetValue(original, out var o) && o != null ? o : original;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool loop { get; internal set; }
        public bool IsName(string name) => this.name == name;
    }

    public class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController controller;
        [System.NonSerialized] string state;
        [System.NonSerialized] AnimationClip clip;
        [System.NonSerialized] float stateTime, eventsUpTo;
        [System.NonSerialized] Dictionary<string, float> floats = new Dictionary<string, float>();

        [field: SerializeField] public float speed { get; set; } = 1f;

        // A new controller starts again from its first state, with its parameters at their defaults.
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set
            {
                controller = value;
                state = null;
                floats.Clear();
            }
        }

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;

        // A trigger named after a state moves to that state.
        public void SetTrigger(string name) => Enter(name, 0f, true);

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
            => Enter(stateName, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime, !float.IsNegativeInfinity(normalizedTime));

        public void CrossFade(string stateName, float normalizedTransitionDuration) => Enter(stateName, 0f, false);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            EnsureState();
            float len = clip != null ? clip.length : 0f;
            return new AnimatorStateInfo { name = state, length = len, loop = clip != null && clip.isLooping, normalizedTime = len > 0f ? stateTime / len : 0f };
        }

        // Entering the current state again only restarts it when asked to.
        void Enter(string stateName, float normalizedTime, bool restart)
        {
            var c = controller != null ? controller.ClipForState(stateName) : null;
            if (c == null || (stateName == state && !restart)) return;
            state = stateName;
            clip = c;
            stateTime = normalizedTime * c.length;
            eventsUpTo = stateTime - 1e-6f;
        }

        void EnsureState()
        {
            if (state != null || controller == null) return;
            var first = controller.animationClips.FirstOrDefault(c => c != null);
            if (first != null) Enter(first.name, 0f, true);
        }

        void Update()
        {
            EnsureState();
            if (clip == null) return;
            stateTime += Time.deltaTime * speed;
            float len = clip.length, from = eventsUpTo;
            eventsUpTo = stateTime;
            if (len <= 0f || clip.events.Length == 0) return;
            int lastCycle = clip.isLooping ? Mathf.FloorToInt(stateTime / len) : 0;
            for (int k = Mathf.Max(0, Mathf.FloorToInt(from / len)); k <= lastCycle; k++)
                foreach (var e in clip.events)
                {
                    float at = k * len + e.time;
                    if (at > from && at <= stateTime) Send(e);
                }
        }

        void Send(AnimationEvent e)
        {
            foreach (var mb in GetComponents<MonoBehaviour>())
            {
                var m = mb.GetType().GetMethod(e.functionName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m == null) continue;
                m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { e });
            }
        }
    }
}

// Stand-in for DOTween (DG.Tweening): each tween waits out its delay, takes its start value, moves its target over
// its duration with its ease on the player loop (scaled or unscaled time), then runs OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only five eases here, unlike DOTween's much longer Ease list.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        OutSine,
        InBack,
        OutBack
    }

    public class Tween
    {
        private readonly UnityEngine.Object target;
        private readonly Func<Action<float>> begin;
        private readonly float duration;
        private Action<float> apply;
        private float delay;
        private float elapsed;
        private Ease ease = Ease.OutQuad;
        private bool unscaled;
        private TweenCallback onComplete;

        public bool active { get; private set; } = true;

        // begin runs when the delay is over: it reads the start value and returns the setter for an eased 0..1 step.
        internal Tween(UnityEngine.Object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            TweenRunner.Add(this);
        }

        public Tween SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tween SetDelay(float delay)
        {
            this.delay = delay;
            return this;
        }

        public Tween SetUpdate(bool isIndependentUpdate)
        {
            unscaled = isIndependentUpdate;
            return this;
        }

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        public bool IsActive() => active;

        public void Kill(bool complete = false)
        {
            if (!active)
            {
                return;
            }
            active = false;
            if (complete && !TargetGone())
            {
                apply = apply ?? begin?.Invoke();
                apply?.Invoke(1f);
                onComplete?.Invoke();
            }
        }

        private bool TargetGone() => !ReferenceEquals(target, null) && target == null;

        internal void Step(float deltaTime, float unscaledDeltaTime)
        {
            if (!active)
            {
                return;
            }
            if (TargetGone())
            {
                active = false;
                return;
            }
            elapsed += unscaled ? unscaledDeltaTime : deltaTime;
            if (elapsed < delay)
            {
                return;
            }
            apply = apply ?? begin?.Invoke();
            float t = duration <= 0f ? 1f : Math.Min(1f, (elapsed - delay) / duration);
            apply?.Invoke(Evaluate(ease, t));
            if (t >= 1f)
            {
                active = false;
                onComplete?.Invoke();
            }
        }

        private static float Evaluate(Ease ease, float t)
        {
            const float back = 1.70158f;
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.OutSine:
                    return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InBack:
                    return (back + 1f) * t * t * t - back * t * t;
                case Ease.OutBack:
                    float u = t - 1f;
                    return 1f + (back + 1f) * u * u * u + back * u * u;
                default:
                    return 1f - (1f - t) * (1f - t);
            }
        }
    }

    // Runs every live tween once a frame from a hidden object kept across scene loads.
    internal class TweenRunner : MonoBehaviour
    {
        private static TweenRunner instance;
        private static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (instance == null)
            {
                // A new runner (first use, or the old one destroyed with the engine's reset) starts with no tweens.
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideInHierarchy;
                DontDestroyOnLoad(go);
                instance = go.AddComponent<TweenRunner>();
            }
            tweens.Add(tween);
        }

        private void Update()
        {
            // Tweens started by a callback during this pass begin on the next frame.
            int count = tweens.Count;
            for (int i = 0; i < count; i++)
            {
                tweens[i].Step(Time.deltaTime, Time.unscaledDeltaTime);
            }
            tweens.RemoveAll(t => !t.active);
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback)
        {
            // Uses scaled time unless SetUpdate(true) is added, unlike DOTween, whose DelayedCall
            // ignores the time scale by default.
            return new Tween(null, 0f, () => k => { }).SetDelay(delay).OnComplete(callback);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new Tween(target, duration, () =>
            {
                Vector3 from = target.position;
                return k => target.position = Snap(from + (endValue - from) * k, snapping);
            });
        }

        public static Tween DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new Tween(target, duration, () =>
            {
                Vector3 from = target.localPosition;
                return k => target.localPosition = Snap(from + (endValue - from) * k, snapping);
            });
        }

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tween(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return k => target.localScale = from + (endValue - from) * k;
            });
        }

        // The scale swings out by punch and back vibrato times, dying away, and ends where it began; elasticity (0..1)
        // is how far each swing goes past the start on the way back.
        public static Tween DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            return new Tween(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return k =>
                {
                    float swing = (float)Math.Sin(k * Math.Max(1, vibrato) * 2 * Math.PI) * (1f - k);
                    target.localScale = from + punch * (swing < 0f ? swing * elasticity : swing);
                };
            }).SetEase(Ease.Linear);
        }

        public static Tween DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return new Tween(target, duration, () =>
            {
                Vector2 from = target.sizeDelta;
                return k => target.sizeDelta = from + (endValue - from) * k;
            });
        }

        public static Tween DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration)
        {
            return new Tween(target, duration, () =>
            {
                Vector3 from = target.anchoredPosition3D;
                return k => target.anchoredPosition3D = from + (endValue - from) * k;
            });
        }

        public static Tween DOColor(this Graphic target, Color endValue, float duration)
        {
            return new Tween(target, duration, () =>
            {
                Color from = target.color;
                return k => target.color = new Color(from.r + (endValue.r - from.r) * k, from.g + (endValue.g - from.g) * k,
                    from.b + (endValue.b - from.b) * k, from.a + (endValue.a - from.a) * k);
            });
        }

        public static Tween DOFillAmount(this Image target, float endValue, float duration)
        {
            return new Tween(target, duration, () =>
            {
                float from = target.fillAmount;
                return k => target.fillAmount = from + (endValue - from) * k;
            });
        }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        }
    }
}

/*
 * Drives tweened visual states for a set of UI target objects from pointer, selection, click and
 * interactability events. Each configured transition lists its targets, the events that trigger it
 * and a flag set of effects. UpdateOriginalStates snapshots each target once and builds a
 * per-target map from event to transition. The event handlers only add or remove entries in
 * activeEvents and then call UpdateTransitions. For each target, UpdateTransitions picks the
 * mapped transition of the highest-priority active event and applies, kills or reverses tweens
 * when that choice changes. Tween handles are kept per transition and per target, so a later apply
 * or reverse can stop ones that are still running.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CyviVel.UIUtils
{
    [AddComponentMenu("GalneDex/StateController", 1)]
    public class UIStateController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler,
        IDeselectHandler
    {
        /// <summary>
        /// The events a transition can be bound to. Each one needs an entry in eventPriorities,
        /// because UpdateTransitions looks up its priority by key.
        /// </summary>
        public enum UIEventTrigger
        {
            Default,
            Hover,
            Select,
            NonInteractable,
            Clicked
        }

        /// <summary>
        /// Bit flags, so one transition can combine effects. For example, Scale | ColorTint is 3,
        /// and ApplyTransition runs both the scale and the color blocks.
        /// </summary>
        [Flags]
        public enum TransitionType
        {
            None = 0,
            Scale = 1 << 0,
            ColorTint = 1 << 1,
            SpriteSwap = 1 << 2,
            ToggleGameObject = 1 << 3,
            Move = 1 << 4
        }

        /// <summary>
        /// One configured effect set, shared by all of its targetGameObjects. The scale, color,
        /// sprite, active and offset fields are read only when the matching TransitionType flag is
        /// set.
        /// </summary>
        [Serializable]
        public class UIElementTransition
        {
            public string name;
            public List<GameObject> targetGameObjects;
            /// <summary>
            /// A transition may list several events. If two transitions list the same event for the
            /// same target, the one later in transitions wins, because UpdateOriginalStates
            /// overwrites the map entry.
            /// </summary>
            public List<UIEventTrigger> triggers = new List<UIEventTrigger>();
            public TransitionType transitionType;
            /// <summary>
            /// Seconds for each tween; ReverseTransition reuses the same duration.
            /// </summary>
            public float duration = 0.2f;
            public Ease easeType = Ease.OutBack;
            /// <summary>
            /// Seconds to wait before the tweens and the delayed sprite or active switch start.
            /// ReverseTransition ignores it and starts at once.
            /// </summary>
            public float delay = 0f;

            // Scale
            public Vector3 targetScale = Vector3.one;

            /// <summary>
            /// Added to the current sizeDelta rather than used as an absolute size, and on
            /// RectTransform targets it is used instead of targetScale. Example: a sizeDelta of
            /// (100, 40) plus (10, 4) tweens to (110, 44), and a reverse tweens back to the stored
            /// (100, 40).
            /// </summary>
            [Tooltip("If you prefer doing a rect transform")]
            public Vector2 targetSizeDelta = new Vector2(0, 0);

            // Color
            public Color targetColor = Color.white;

            // Sprite Swap
            public Sprite targetSprite;

            // Toggle GameObject
            public bool setActive = true;

            // Move
            public Vector3 offsetValue = Vector3.zero;

            /// <summary>
            /// Running tween handles of this transition, keyed by target. GetOrCreateTweens fills
            /// it lazily, and it is not saved with the component.
            /// </summary>
            [NonSerialized] public Dictionary<GameObject, TransitionTweens> tweens = new();
        }

        /// <summary>
        /// Values captured from a target before any transition touches it; ReverseTransition tweens
        /// back to them. For RectTransform targets, localPosition holds anchoredPosition3D.
        /// </summary>
        public class OriginalState
        {
            public Vector3 scale;
            public Vector3 localPosition;
            public Vector2 sizeDelta;
            public Color color;
            public Sprite sprite;
            public bool activeSelf;
        }

        /// <summary>
        /// Only tween-backed effects are tracked here. Sprite swaps and active toggles are delayed
        /// calls that are never stored, so these handles cannot kill them.
        /// </summary>
        public class TransitionTweens
        {
            public Tween scaleTween;
            public Tween colorTween;
            public Tween moveTween;
        }

        /// <summary>
        /// Edited in the inspector. Changes made after Awake reach the lookup map only when
        /// UpdateOriginalStates is called again.
        /// </summary>
        public List<UIElementTransition> transitions = new();

        // Dictionary mapping targets and UIEventTriggers to transitions

        private Dictionary<GameObject, Dictionary<UIEventTrigger, UIElementTransition>> transitionsByTargetAndEvent =
            new();

        // Track current transitions per target
        private Dictionary<GameObject, UIElementTransition> currentTransitions = new();


        /// <summary>
        /// Also the set of targets that UpdateTransitions walks, so a target missing from here is
        /// never updated.
        /// </summary>
        private Dictionary<GameObject, OriginalState> originalStates = new();
        /// <summary>
        /// Events currently in effect. Because it is a HashSet, adding the same event again has no
        /// effect.
        /// </summary>
        private HashSet<UIEventTrigger> activeEvents = new();

        // Event priorities
        private Dictionary<UIEventTrigger, int> eventPriorities = new()
        {
            { UIEventTrigger.Clicked, 5 },
            { UIEventTrigger.Default, 1 },
            { UIEventTrigger.Hover, 2 },
            { UIEventTrigger.Select, 3 },
            { UIEventTrigger.NonInteractable, 4 }
        };

        /// <summary>
        /// Optional. Without a Selectable, the pointer and select handlers never block on
        /// interactability, and Update returns at once.
        /// </summary>
        private Selectable selectable;
        /// <summary>
        /// Used only to hook clicks; without a Button, the Clicked event never becomes active.
        /// </summary>
        private Button button;

        // Variables to track interactive state changes
        private bool isInteractive;
        /// <summary>
        /// The previous frame's isInteractive, compared in Update so that a change is reported once
        /// rather than every frame.
        /// </summary>
        private bool wasInteractive;

        /// <summary>
        /// Unity runs Awake before OnEnable, so the map and snapshots exist when OnEnable first
        /// calls UpdateTransitions. Default is added both here and in OnEnable, but the set keeps
        /// only one entry.
        /// </summary>
        private void Awake()
        {
            selectable = GetComponent<Selectable>();
            button = GetComponent<Button>();

            if (button)
            {
                button.onClick.AddListener(OnClicked);
            }

            UpdateOriginalStates();

            activeEvents.Add(UIEventTrigger.Default);
            UpdateTransitions();
        }

        // Call this method when UI element positions, scales, colors, or sprites are updated
        public void UpdateOriginalStates()
        {
            foreach (var transition in transitions)
            {
                foreach (var target in transition.targetGameObjects)
                {
                    // A target that is already recorded keeps its first snapshot. A target shared
                    // by several transitions is captured once, with the values it had on the first
                    // call.
                    if (!originalStates.ContainsKey(target))
                    {
                        OriginalState state = new OriginalState
                        {
                            scale = target.transform.localScale
                        };

                        // Image derives from Graphic, so an Image target gets both its color and
                        // its sprite stored.
                        if (target.TryGetComponent(out Graphic graphic))
                        {
                            state.color = graphic.color;
                        }

                        if (target.TryGetComponent(out Image image))
                        {
                            state.sprite = image.sprite;
                        }


                        // UI targets store their anchored position and size, and other transforms
                        // store their local position. Scale is stored for both.
                        if (target.transform is RectTransform rectTransform)
                        {
                            state.sizeDelta = rectTransform.sizeDelta;
                            state.localPosition = rectTransform.anchoredPosition3D;
                        }
                        else
                        {
                            state.localPosition = target.transform.localPosition;
                        }

                        state.activeSelf = target.activeSelf;
                        originalStates[target] = state;
                    }

                    // Runs for every target even when the snapshot was skipped, so each call
                    // remaps the triggers.
                    foreach (var triggerEvent in transition.triggers)
                    {
                        if (!transitionsByTargetAndEvent.ContainsKey(target))
                        {
                            transitionsByTargetAndEvent[target] =
                                new Dictionary<UIEventTrigger, UIElementTransition>();
                        }

                        transitionsByTargetAndEvent[target][triggerEvent] = transition;
                    }
                }
            }
        }

        /// <summary>
        /// Clicked has the top priority, so a mapped Clicked transition overrides all others. It
        /// stays active until OnPointerExit, OnSelect or an interactability change removes it.
        /// </summary>
        private void OnClicked()
        {
            if (!button.IsInteractable())
            {
                return;
            }

            activeEvents.Add(UIEventTrigger.Clicked);
            UpdateTransitions();
        }

        /// <summary>
        /// Polls interactability every frame and calls OnInteractiveStateChange only when it
        /// changes. Code that toggles the Selectable elsewhere needs no extra call.
        /// </summary>
        private void Update()
        {
            if (!selectable)
            {
                return;
            }

            // wasInteractive is set true on enable, as no NonInteractable is active then, so a
            // control that is not interactable reports a change on its first Update.
            isInteractive = selectable.IsInteractable();

            if (isInteractive != wasInteractive)
            {
                OnInteractiveStateChange(isInteractive);
            }

            wasInteractive = isInteractive;
        }

        /// <summary>
        /// Public, so it can also be called directly, but it does nothing without a Selectable.
        /// NonInteractable has priority 4, so it outranks Hover and Select even while they stay in
        /// the set.
        /// </summary>
        public void OnInteractiveStateChange(bool isInteractive)
        {
            if (!selectable)
            {
                return;
            }

            if (isInteractive)
            {
                activeEvents.Remove(UIEventTrigger.NonInteractable);
            }
            else
            {
                if (!activeEvents.Contains(UIEventTrigger.NonInteractable))
                {
                    activeEvents.Add(UIEventTrigger.NonInteractable);
                }
            }

            // Any interactability change also ends a pending click state.
            if (activeEvents.Contains(UIEventTrigger.Clicked))
            {
                activeEvents.Remove(UIEventTrigger.Clicked);
            }

            UpdateTransitions();
        }

        /// <summary>
        /// Ignored while a Selectable exists and is not interactable. With no Selectable, hover is
        /// always recorded.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (selectable && !selectable.IsInteractable())
            {
                return;
            }

            activeEvents.Add(UIEventTrigger.Hover);
            UpdateTransitions();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (selectable && !selectable.IsInteractable())
            {
                return;
            }

            // Leaving also clears Clicked, so a mapped click state lasts at most while the pointer
            // stays over the control.
            activeEvents.Remove(UIEventTrigger.Hover);

            if (activeEvents.Contains(UIEventTrigger.Clicked))
            {
                activeEvents.Remove(UIEventTrigger.Clicked);
            }

            UpdateTransitions();
        }


        public void OnSelect(BaseEventData eventData)
        {
            if (selectable && !selectable.IsInteractable())
            {
                return;
            }

            activeEvents.Add(UIEventTrigger.Select);

            if (activeEvents.Contains(UIEventTrigger.Clicked))
            {
                activeEvents.Remove(UIEventTrigger.Clicked);
            }

            UpdateTransitions();
        }

        /// <summary>
        /// Unlike the other handlers there is no interactability check, so Select is always
        /// removed.
        /// </summary>
        public void OnDeselect(BaseEventData eventData)
        {
            activeEvents.Remove(UIEventTrigger.Select);
            UpdateTransitions();
        }


        /// <summary>
        /// Clearing every event, Default included, makes UpdateTransitions fall back to each
        /// target's Default transition if one is mapped. Otherwise it reverses the current
        /// transition toward the stored original state.
        /// </summary>
        public void OnDisable()
        {
            activeEvents.Clear();
            UpdateTransitions();
        }

        /// <summary>
        /// Restores Default, which OnDisable cleared. Hover and Select are not restored, so they
        /// only return through new pointer or select events.
        /// </summary>
        private void OnEnable()
        {
            activeEvents.Add(UIEventTrigger.Default);
            wasInteractive = true;

            UpdateTransitions();
        }

        /// <summary>
        /// Acts only when the chosen transition differs from the one in currentTransitions.
        /// Example: a target maps only Hover. With {Default, Hover} active, Hover is applied. After
        /// the pointer leaves, only Default remains, nothing is mapped for it, and the Hover tweens
        /// are reversed to the original state.
        /// </summary>
        private void UpdateTransitions()
        {
            foreach (var target in originalStates.Keys)
            {
                UIElementTransition matchingTransition = null;
                UIElementTransition defaultTransition = null;
                // Starts below Default's priority of 1, so Default can still be picked when it is
                // the only mapped event.
                int maxPriority = -1;

                if (transitionsByTargetAndEvent.ContainsKey(target))
                {
                    var eventTransitions = transitionsByTargetAndEvent[target];

                    // Read separately so the fallback works even when Default is not in
                    // activeEvents, as after OnDisable.
                    eventTransitions.TryGetValue(UIEventTrigger.Default, out defaultTransition);

                    // Find transition corresponding to highest-priority active event
                    foreach (var activeEvent in activeEvents)
                    {
                        // Higher number wins: Clicked 5 > NonInteractable 4 > Select 3 > Hover 2 >
                        // Default 1. With Hover and Select both active, Select is used.
                        int priority = eventPriorities[activeEvent];

                        // Events with no transition for this target are skipped, so a
                        // lower-priority mapped event can win over a higher-priority unmapped one.
                        if (eventTransitions.ContainsKey(activeEvent) && priority > maxPriority)
                        {
                            maxPriority = priority;
                            matchingTransition = eventTransitions[activeEvent];
                        }
                    }
                }

                // Default if no transition found
                if (matchingTransition == null && defaultTransition != null)
                {
                    matchingTransition = defaultTransition;
                }

                // Check if the transition has changed
                currentTransitions.TryGetValue(target, out var currentTransition);

                if (currentTransition != matchingTransition)
                {
                    // Initialize variables
                    bool shouldReverse = false;

                    // Leaving the Default transition neither kills nor reverses its tweens; only a
                    // non-default current transition is undone below. Reversal happens only when
                    // the target has no Default transition and nothing matches. If the target has
                    // a Default mapping, the old tweens are killed instead, and the Default
                    // transition is applied from wherever the target stopped.
                    if (currentTransition != null && currentTransition != defaultTransition)
                    {
                        if (matchingTransition == defaultTransition)
                        {
                            if (defaultTransition == null)
                            {
                                shouldReverse = true;
                            }
                            else
                            {
                                shouldReverse = false;
                            }
                        }
                        else if (matchingTransition == null)
                        {
                            if (defaultTransition == null)
                            {
                                shouldReverse = true;
                            }
                            else
                            {
                                shouldReverse = false;
                            }
                        }
                        else
                        {
                            shouldReverse = false;
                        }
                    }


                    // Reverse or kill tweens based on conditions
                    if (shouldReverse)
                    {
                        // Reverse the current transition
                        ReverseTransition(currentTransition, target);
                        currentTransitions.Remove(target);
                    }
                    else if (currentTransition != null && currentTransition != defaultTransition)
                    {
                        // Kill existing tweens for smooth interruption
                        KillTransitionTweens(currentTransition, target);
                        currentTransitions.Remove(target);
                    }

                    // Apply new transition tweens
                    if (matchingTransition != null && currentTransition != matchingTransition)
                    {
                        // Tweens start from the target's current values, so the point where an
                        // interrupted tween stopped becomes the new starting point.
                        ApplyTransition(matchingTransition, target);
                        currentTransitions[target] = matchingTransition;
                    }
                    else if (matchingTransition == null && !shouldReverse)
                    {
                        // Revert to original state
                        RevertToOriginalState(target);
                        currentTransitions.Remove(target);
                    }
                }
            }
        }


        /// <summary>
        /// Kills only the tweens that this transition started on this target. Tweens from any other
        /// transition, including Default, keep running.
        /// </summary>
        private void KillTransitionTweens(UIElementTransition transition, GameObject target)
        {
            var tweens = GetOrCreateTweens(transition, target);
            KillTransitionTween(tweens.scaleTween);
            KillTransitionTween(tweens.colorTween);
            KillTransitionTween(tweens.moveTween);
        }

        // Helper function to kill individual transition tween
        private static void KillTransitionTween(Tween tween)
        {
            // IsActive is false once a tween has been killed, so handles that are already gone are
            // skipped.
            if (tween != null && tween.IsActive())
            {
                tween.Kill();
                tween = null;
            }
        }

        // Function to apply a transition to a target
        private void ApplyTransition(UIElementTransition transition, GameObject target)
        {
            // Each effect block runs on its own flag. A tween-based effect first kills this
            // transition's still-running tween of the same kind, then starts a new one.
            var tweens = GetOrCreateTweens(transition, target);

            // Scale
            if (transition.transitionType.HasFlag(TransitionType.Scale))
            {
                Transform transform = target.transform;
                if (tweens.scaleTween != null && tweens.scaleTween.IsActive())
                {
                    tweens.scaleTween.Kill(false);
                }

                if (transform is RectTransform rectTransform)
                {
                    tweens.scaleTween = rectTransform.DOSizeDelta(rectTransform.sizeDelta + transition.targetSizeDelta,
                            transition.duration)
                        .SetDelay(transition.delay)
                        .SetEase(transition.easeType)
                        .SetUpdate(true); // Use unscaled time
                }
                else
                {
                    tweens.scaleTween = transform.DOScale(transition.targetScale, transition.duration).SetDelay(
                        transition.delay).SetEase(transition.easeType).SetUpdate(true);
                }
            }

            // Color Tint
            if (transition.transitionType.HasFlag(TransitionType.ColorTint))
            {
                var graphic = target.GetComponent<Graphic>();
                if (graphic != null)
                {
                    if (tweens.colorTween != null && tweens.colorTween.IsActive())
                    {
                        tweens.colorTween.Kill(false);
                    }

                    tweens.colorTween = graphic.DOColor(transition.targetColor, transition.duration)
                        .SetDelay(transition.delay)
                        .SetEase(transition.easeType)
                        .SetUpdate(true); // Use unscaled time
                }
            }

            // Sprite Swap
            if (transition.transitionType.HasFlag(TransitionType.SpriteSwap))
            {
                var image = target.GetComponent<Image>();
                if (image != null && transition.targetSprite != null)
                {
                    DOVirtual.DelayedCall(transition.delay, () => { image.sprite = transition.targetSprite; })
                        .SetUpdate(true); // Use unscaled time
                }
            }


            // Toggle GameObject
            if (transition.transitionType.HasFlag(TransitionType.ToggleGameObject))
            {
                DOVirtual.DelayedCall(transition.delay, () => { target.SetActive(transition.setActive); })
                    .SetUpdate(true); // Use unscaled time
            }

            // Move
            if (transition.transitionType.HasFlag(TransitionType.Move))
            {
                Transform transform = target.transform;
                if (tweens.moveTween != null && tweens.moveTween.IsActive())
                {
                    tweens.moveTween.Kill(false);
                }

                if (transform is RectTransform rectTransform)
                {
                    // The offset is added to the position at the moment of the call. Example:
                    // anchored (0, 0, 0) with offset (0, 10, 0), killed at (0, 5, 0) and then
                    // applied again, tweens to (0, 15, 0).
                    tweens.moveTween = rectTransform.DOAnchorPos3D(rectTransform.anchoredPosition3D + transition.offsetValue,
                            transition.duration)
                        .SetDelay(transition.delay)
                        .SetEase(transition.easeType)
                        .SetUpdate(true); // Use unscaled time
                }
                else
                {
                    tweens.moveTween = transform.DOLocalMove(transform.localPosition + transition.offsetValue,
                            transition.duration, false)
                        .SetDelay(transition.delay)
                        .SetEase(transition.easeType)
                        .SetUpdate(true); // Use unscaled time
                }

            }
        }

        // Function to reverse a transition
        private void ReverseTransition(UIElementTransition transition, GameObject target)
        {
            // Needs a snapshot for the target, which UpdateTransitions guarantees because it only
            // walks the keys of originalStates.
            OriginalState originalState = originalStates[target];
            var tweens = GetOrCreateTweens(transition, target);

            // Scale
            if (transition.transitionType.HasFlag(TransitionType.Scale))
            {
                Transform transform = target.transform;
                if (tweens.scaleTween != null && tweens.scaleTween.IsActive())
                {
                    tweens.scaleTween.Kill(false);
                }

                if (transform is RectTransform rectTransform)
                {
                    // A reverse uses zero delay but the transition's own duration and ease, so
                    // leaving a state starts at once.
                    tweens.scaleTween = rectTransform.DOSizeDelta(originalState.sizeDelta, transition.duration)
                        .SetDelay(0) // Ignore the original delay
                        .SetEase(transition.easeType)
                        .SetUpdate(true); // Use unscaled time
                }
                else
                {
                    tweens.scaleTween = transform.DOScale(originalState.scale, transition.duration)
                        .SetDelay(0)
                        .SetEase(transition.easeType)
                        .SetUpdate(true);
                }
            }

            // Color Tint
            if (transition.transitionType.HasFlag(TransitionType.ColorTint))
            {
                Graphic graphic = target.GetComponent<Graphic>();
                if (graphic != null)
                {
                    if (tweens.colorTween != null && tweens.colorTween.IsActive())
                    {
                        tweens.colorTween.Kill(false);
                    }

                    tweens.colorTween = graphic.DOColor(originalState.color, transition.duration)
                        .SetDelay(0)
                        .SetEase(transition.easeType)
                        .SetUpdate(true); // Use unscaled time
                }
            }

            // Sprite Swap
            if (transition.transitionType.HasFlag(TransitionType.SpriteSwap))
            {
                // The sprite is set back at once rather than through a delayed call, because it
                // cannot be tweened.
                var image = target.GetComponent<Image>();
                if (image != null && originalState.sprite != null)
                {
                    image.sprite = originalState.sprite;
                }
            }

            // Toggle GameObject
            if (transition.transitionType.HasFlag(TransitionType.ToggleGameObject))
            {
                // Immediate switch to original active state
                target.SetActive(originalState.activeSelf);
            }

            // Move
            if (transition.transitionType.HasFlag(TransitionType.Move))
            {
                Transform transform = target.transform;
                if (tweens.moveTween != null && tweens.moveTween.IsActive())
                {
                    tweens.moveTween.Kill(false);
                }

                if (transform is RectTransform rectTransform)
                {
                    tweens.moveTween = rectTransform.DOAnchorPos3D(originalState.localPosition, transition.duration)
                        .SetDelay(0)
                        .SetEase(transition.easeType)
                        .SetUpdate(true);
                }
                else
                {
                    tweens.moveTween = transform.DOLocalMove(originalState.localPosition, transition.duration)
                        .SetDelay(0)
                        .SetEase(transition.easeType)
                        .SetUpdate(true);
                }
            }
        }

        private void RevertToOriginalState(GameObject target)
        {
            OriginalState originalState = originalStates[target];

            Transform transform = target.transform;
            if (transform is RectTransform rectTransform)
            {
                rectTransform.sizeDelta = originalState.sizeDelta;
                rectTransform.anchoredPosition3D = originalState.localPosition;
            }
            else
            {
                transform.localScale = originalState.scale;
                transform.localPosition = originalState.localPosition;
            }

            Graphic graphic = target.GetComponent<Graphic>();
            if (graphic != null)
            {
                graphic.color = originalState.color;
            }

            Image image = target.GetComponent<Image>();
            if (image != null && originalState.sprite != null)
            {
                image.sprite = originalState.sprite;
            }

            target.SetActive(originalState.activeSelf);
        }


        // Utility function
        private TransitionTweens GetOrCreateTweens(UIElementTransition transition, GameObject target)
        {
            // Creates the handle holder on first use for a target, so callers can read its fields
            // without checking the holder for null.
            if (!transition.tweens.ContainsKey(target))
            {
                transition.tweens[target] = new TransitionTweens();
            }

            return transition.tweens[target];
        }
    }
}

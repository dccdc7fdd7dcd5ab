// Stand-in for Oculus Interaction's interactables: hands (or a SnapInteractor) hover and select one; its State follows and WhenStateChanged reports each change.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Oculus.Interaction
{
    public enum InteractableState { Normal, Hover, Select }

    public enum InteractorState { Normal, Hover, Select }

    public readonly struct InteractableStateChangeArgs
    {
        public readonly InteractableState PreviousState, NewState;

        public InteractableStateChangeArgs(InteractableState previousState, InteractableState newState)
        {
            PreviousState = previousState;
            NewState = newState;
        }
    }

    public readonly struct InteractorStateChangeArgs
    {
        public readonly InteractorState PreviousState, NewState;

        public InteractorStateChangeArgs(InteractorState previousState, InteractorState newState)
        {
            PreviousState = previousState;
            NewState = newState;
        }
    }

    public abstract class InteractableBase : MonoBehaviour
    {
        public event Action<InteractableStateChangeArgs> WhenStateChanged;
        public InteractableState State { get; private set; }
        // How many interactors may select it at once; below zero, any number.
        public int MaxInteractors { get; set; } = -1;

        protected void SetState(InteractableState state)
        {
            if (state == State) return;
            var args = new InteractableStateChangeArgs(State, state);
            State = state;
            WhenStateChanged?.Invoke(args);
        }

        protected void RaisePointerEvent(bool select, object interactor)
        {
            // The wrapper sits on this object or a parent; the search stops at a parent that holds an interactable of its own.
            for (var t = transform; t; t = t.parent)
            {
                if (t != transform && t.GetComponent<InteractableBase>()) return;
                var wrapper = t.GetComponent<PointableUnityEventWrapper>();
                if (!wrapper) continue;
                if (wrapper.isActiveAndEnabled)
                    (select ? wrapper.WhenSelect : wrapper.WhenRelease).Invoke(new PointerEvent(interactor.GetHashCode()));
                return;
            }
        }
    }

    public abstract class Interactable<TInteractor> : InteractableBase where TInteractor : class
    {
        private readonly List<TInteractor> _interactors = new List<TInteractor>();
        private readonly List<TInteractor> _selecting = new List<TInteractor>();

        // A copy, so a caller may release interactors while it walks the list.
        public IReadOnlyList<TInteractor> Interactors => _interactors.ToArray();

        internal bool Hover(TInteractor interactor)
        {
            if (!isActiveAndEnabled) return false;
            if (!_interactors.Contains(interactor)) _interactors.Add(interactor);
            Refresh();
            return true;
        }

        internal bool Select(TInteractor interactor)
        {
            if (!_interactors.Contains(interactor) || (MaxInteractors >= 0 && _selecting.Count >= MaxInteractors)) return false;
            if (!_selecting.Contains(interactor)) _selecting.Add(interactor);
            Refresh();
            RaisePointerEvent(true, interactor);
            return true;
        }

        // leave: the interactor also stops hovering, so it is gone from Interactors when the release is raised.
        internal void Unselect(TInteractor interactor, bool leave)
        {
            if (leave) _interactors.Remove(interactor);
            bool wasSelecting = _selecting.Remove(interactor);
            Refresh();
            if (wasSelecting) RaisePointerEvent(false, interactor);
        }

        internal void Unhover(TInteractor interactor)
        {
            _selecting.Remove(interactor);
            _interactors.Remove(interactor);
            Refresh();
        }

        private void Refresh()
        {
            SetState(_selecting.Count > 0 ? InteractableState.Select : _interactors.Count > 0 ? InteractableState.Hover : InteractableState.Normal);
        }
    }
}

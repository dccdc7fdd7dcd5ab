// Stand-in for Oculus Interaction's SnapInteractor and SnapInteractable: a part (a lens) snaps onto a snap point. The game steers the
// interactor through compute overrides, applied on its next Update; the player's hand through Snap / Unsnap.
using System;
using UnityEngine;

namespace Oculus.Interaction
{
    public class SnapInteractable : Interactable<SnapInteractor>
    {
    }

    public class SnapInteractor : MonoBehaviour
    {
        private Func<SnapInteractable> _candidate;
        private Func<bool> _shouldSelect, _shouldUnselect;
        private bool _clearCandidateOnSelect, _clearSelectOnSelect, _clearUnselectOnUnselect;
        private InteractorState _state;

        public event Action<InteractorStateChangeArgs> WhenStateChanged;
        // What it hovers or has selected.
        public SnapInteractable Interactable { get; private set; }
        public SnapInteractable SelectedInteractable { get; private set; }
        public bool HasSelectedInteractable => SelectedInteractable != null;

        // The flag: the override is cleared once the interactor selects.
        public void SetComputeCandidateOverride(Func<SnapInteractable> candidate, bool shouldClearOverrideOnSelect)
        {
            _candidate = candidate;
            _clearCandidateOnSelect = shouldClearOverrideOnSelect;
        }

        public void SetComputeShouldSelectOverride(Func<bool> shouldSelect, bool clearOverrideOnSelect)
        {
            _shouldSelect = shouldSelect;
            _clearSelectOnSelect = clearOverrideOnSelect;
        }

        // The flag: the override is cleared once the interactor unselects.
        public void SetComputeShouldUnselectOverride(Func<bool> shouldUnselect, bool clearOverrideOnUnselect)
        {
            _shouldUnselect = shouldUnselect;
            _clearUnselectOnUnselect = clearOverrideOnUnselect;
        }

        public void ClearComputeCandidateOverride() => _candidate = null;
        public void ClearComputeShouldSelectOverride() => _shouldSelect = null;
        public void ClearComputeShouldUnselectOverride() => _shouldUnselect = null;

        // Host-facing: the hand puts this part onto target; false when target takes no part now.
        public bool Snap(SnapInteractable target)
        {
            if (!target) return false;
            if (SelectedInteractable == target) return true;
            if (_state == InteractorState.Select) Unselect();
            MoveHover(target);
            if (Interactable == target) Select();
            if (HasSelectedInteractable) return true;
            MoveHover(null);
            return false;
        }

        // Host-facing: the hand takes this part off and away.
        public bool Unsnap()
        {
            if (!HasSelectedInteractable) return false;
            Unselect();
            MoveHover(null);
            return true;
        }

        // The overrides steer it; with none, it stays as the hand left it.
        private void Update()
        {
            if (_state == InteractorState.Select)
            {
                if (SelectedInteractable != null && !Asks(_shouldUnselect)) return;
                Unselect();
            }
            MoveHover(_candidate?.Invoke());
            if (Interactable != null && Asks(_shouldSelect)) Select();
        }

        private static bool Asks(Func<bool> rule) => rule != null && rule();

        private void MoveHover(SnapInteractable candidate)
        {
            if (ReferenceEquals(candidate, Interactable)) return;
            if (Interactable != null) Interactable.Unhover(this);
            Interactable = candidate != null && candidate.Hover(this) ? candidate : null;
            SetState(Interactable != null ? InteractorState.Hover : InteractorState.Normal);
        }

        private void Select()
        {
            if (!Interactable.Select(this)) return;
            SelectedInteractable = Interactable;
            if (_clearCandidateOnSelect) _candidate = null;
            if (_clearSelectOnSelect) _shouldSelect = null;
            SetState(InteractorState.Select);
        }

        private void Unselect()
        {
            var selected = SelectedInteractable;
            SelectedInteractable = null;
            if (_clearUnselectOnUnselect) _shouldUnselect = null;
            if (selected != null) selected.Unselect(this, false);
            SetState(InteractorState.Hover);
        }

        private void SetState(InteractorState state)
        {
            if (state == _state) return;
            var args = new InteractorStateChangeArgs(_state, state);
            _state = state;
            WhenStateChanged?.Invoke(args);
        }
    }
}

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
        private bool _candidateFirst, _selectFirst, _unselectFirst;
        private InteractorState _state;

        public event Action<InteractorStateChangeArgs> WhenStateChanged;
        // What it hovers or has selected.
        public SnapInteractable Interactable { get; private set; }
        public SnapInteractable SelectedInteractable { get; private set; }
        public bool HasSelectedInteractable => SelectedInteractable != null;

        public void SetComputeCandidateOverride(Func<SnapInteractable> candidate, bool mustPrioritize)
        {
            _candidate = candidate;
            _candidateFirst = mustPrioritize;
        }

        public void SetComputeShouldSelectOverride(Func<bool> shouldSelect, bool mustPrioritize)
        {
            _shouldSelect = shouldSelect;
            _selectFirst = mustPrioritize;
        }

        public void SetComputeShouldUnselectOverride(Func<bool> shouldUnselect, bool mustPrioritize)
        {
            _shouldUnselect = shouldUnselect;
            _unselectFirst = mustPrioritize;
        }

        public void ClearComputeCandidateOverride() => _candidate = null;
        public void ClearComputeShouldSelectOverride() => _shouldSelect = null;
        public void ClearComputeShouldUnselectOverride() => _shouldUnselect = null;

        // Host-facing: the hand puts this part onto target. A prioritized override that would undo it refuses it (false);
        // the hand overrules a plain one.
        public bool Snap(SnapInteractable target)
        {
            if (!target || (_unselectFirst && Asks(_shouldUnselect)) || (_candidateFirst && _candidate != null && _candidate() != target)) return false;
            _shouldUnselect = null;
            if (SelectedInteractable == target) return true;
            if (_state == InteractorState.Select) Unselect();
            MoveHover(target);
            if (Interactable == target) Select();
            if (HasSelectedInteractable) return true;
            MoveHover(null);
            return false;
        }

        // Host-facing: the hand takes this part off and away, under the same rule as Snap.
        public bool Unsnap()
        {
            if (!HasSelectedInteractable || (_selectFirst && Asks(_shouldSelect))) return false;
            _shouldSelect = null;
            if (!_candidateFirst) _candidate = null;
            Unselect();
            MoveHover(null);
            return true;
        }

        private void Update()
        {
            bool select = Asks(_shouldSelect), unselect = Asks(_shouldUnselect);
            // When both ask, the prioritized one wins; a tie goes to unselect.
            bool selectWins = select && (!unselect || (_selectFirst && !_unselectFirst));
            if (_state == InteractorState.Select)
            {
                if (SelectedInteractable != null && (!unselect || selectWins)) return;
                Unselect();
            }
            MoveHover(_candidate?.Invoke());
            if (Interactable != null && selectWins) Select();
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
            SetState(InteractorState.Select);
        }

        private void Unselect()
        {
            var selected = SelectedInteractable;
            SelectedInteractable = null;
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

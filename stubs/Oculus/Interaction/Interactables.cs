// Stand-in for Oculus Interaction's hand interactables (PokeInteractable, GrabInteractable), the hand that grabs, and Grabbable.
using UnityEngine;

namespace Oculus.Interaction
{
    // One of the player's hands. Host-facing: the console example keeps one per grab and calls Select / ForceRelease.
    public class HandInteractor
    {
        private Interactable<HandInteractor> _selected;

        // The hand takes hold of target, letting go of what it held; false when target is inactive or takes no more hands.
        public bool Select(Interactable<HandInteractor> target)
        {
            ForceRelease();
            if (!target || !target.Hover(this)) return false;
            if (target.Select(this))
            {
                _selected = target;
                return true;
            }
            target.Unhover(this);
            return false;
        }

        public void ForceRelease()
        {
            var held = _selected;
            _selected = null;
            if (held) held.Unselect(this, true);
        }
    }

    public class PokeInteractable : Interactable<HandInteractor>
    {
        // Host-facing: a fingertip presses this surface and lifts off (hover, select, unselect, normal); false when it did not press.
        public bool Poke()
        {
            var finger = new HandInteractor();
            if (!Hover(finger)) return false;
            bool pressed = Select(finger);
            Unselect(finger, false);
            Unhover(finger);
            return pressed;
        }
    }

    public class GrabInteractable : Interactable<HandInteractor>
    {
        private Transform _grabSource;

        public void InjectOptionalGrabSource(Transform grabSource)
        {
            _grabSource = grabSource;
        }
    }

    // No tracked hands move things here, so it holds nothing.
    public class Grabbable : MonoBehaviour
    {
    }
}

namespace Oculus.Interaction.HandGrab
{
    public class HandGrabInteractable : Interactable<HandInteractor>
    {
    }
}

namespace Oculus.Interaction.PoseDetection
{
    // The game imports this namespace but uses nothing from it.
    internal static class Unused
    {
    }
}

// Stand-in for Oculus Interaction's PointableUnityEventWrapper and PointerEvent: UnityEvents for the interactable on its object or below (see InteractableBase).
using UnityEngine;
using UnityEngine.Events;

namespace Oculus.Interaction
{
    public readonly struct PointerEvent
    {
        public readonly int Identifier;

        public PointerEvent(int identifier)
        {
            Identifier = identifier;
        }
    }

    public class PointableUnityEventWrapper : MonoBehaviour
    {
        public UnityEvent<PointerEvent> WhenSelect = new UnityEvent<PointerEvent>();
        public UnityEvent<PointerEvent> WhenRelease = new UnityEvent<PointerEvent>();
    }
}

// Stand-in for Unity's XR input devices and XR Interaction Toolkit, and the XR Hands, XR Core Utils and Android
// namespaces. The headset is not rebuilt: there is one left and one right controller, each recording the impulses it gets.
using System.Collections.Generic;
using UnityEngine.XR.Interaction.Toolkit.Interactors;

namespace UnityEngine.XR
{
    public enum InputDeviceRole { Unknown, LeftHanded, RightHanded }

    public struct HapticCapabilities
    {
        public bool supportsImpulse { get; internal set; }
    }

    public struct InputDevice
    {
        internal sealed class Controller
        {
            public string name;
            public InputDeviceRole role;
            public float amplitude, duration;
            public int impulses;
        }

        readonly Controller controller;
        internal InputDevice(Controller controller) { this.controller = controller; }
        public bool isValid => controller != null;
        public string name => controller?.name;
        public InputDeviceRole role => controller?.role ?? InputDeviceRole.Unknown;
        // What the controller last received and how many impulses it got (for the host and tests).
        public float lastImpulseAmplitude => controller?.amplitude ?? 0f;
        public float lastImpulseDuration => controller?.duration ?? 0f;
        public int impulseCount => controller?.impulses ?? 0;

        public bool TryGetHapticCapabilities(out HapticCapabilities capabilities)
        {
            capabilities = new HapticCapabilities { supportsImpulse = isValid };
            return isValid;
        }

        public bool SendHapticImpulse(uint channel, float amplitude, float duration = 1f)
        {
            if (!isValid) return false;
            controller.amplitude = Mathf.Clamp01(amplitude);
            controller.duration = duration;
            controller.impulses++;
            return true;
        }
    }

    public static class InputDevices
    {
        static readonly InputDevice.Controller[] controllers =
        {
            new InputDevice.Controller { name = "Left Controller", role = InputDeviceRole.LeftHanded },
            new InputDevice.Controller { name = "Right Controller", role = InputDeviceRole.RightHanded },
        };

        public static void GetDevicesWithRole(InputDeviceRole role, List<InputDevice> inputDevices)
        {
            inputDevices.Clear();
            foreach (var c in controllers) if (c.role == role) inputDevices.Add(new InputDevice(c));
        }
    }
}

namespace UnityEngine.XR.Hands
{
    // The game imports this namespace but uses nothing from it.
    internal static class Unused
    {
    }
}

namespace Unity.XR.CoreUtils
{
    // The game imports this namespace but uses nothing from it.
    internal static class Unused
    {
    }
}

namespace UnityEngine.Android
{
    // The game imports this namespace but uses nothing from it.
    internal static class Unused
    {
    }
}

namespace UnityEngine.XR.Interaction.Toolkit.Interactors
{
    public enum InteractorHandedness { None, Left, Right }

    public interface IXRInteractor
    {
        InteractorHandedness handedness { get; }
    }
}

namespace UnityEngine.XR.Interaction.Toolkit.Interactables
{
    public class XRGrabInteractable : MonoBehaviour
    {
        // Where a grabbing hand holds the object: the object itself.
        public virtual Transform GetAttachTransform(IXRInteractor interactor) => transform;
    }
}

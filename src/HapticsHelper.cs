/*
 * Sends one haptic pulse to every XR input device that has a given role, and gathers those devices
 * into one reused static list.
 */
using System.Collections.Generic;
using UnityEngine.XR;

public static class HapticsHelper
{
    private static readonly List<InputDevice> devices = new List<InputDevice>();

    public static void SendImpulse(float amplitude, float duration, InputDeviceRole role)
    {
        InputDevices.GetDevicesWithRole(role, devices);
        foreach (InputDevice device in devices)
        {
            // Channel 0 is each device's first haptic channel.
            device.SendHapticImpulse(0, amplitude, duration);
        }
    }
}

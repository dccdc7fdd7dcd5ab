// Stand-in for Unity's Input System (actions, action references and assets, PlayerInput) and the engine's old Input
// class. The controllers are not rebuilt: the host causes a press through InputAction.Perform or Input.Press.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public InputAction(string name = null) { this.name = name; }
        public string name { get; }
        public bool enabled { get; private set; }
        public event Action<CallbackContext> performed;
        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        // Host-facing: the bound control is actuated (a button press, or a stick moved to a Vector2); an enabled action raises
        // performed with that value (1f for a button). A throwing handler is logged and the others still run.
        public void Perform(object value = null)
        {
            if (!enabled || performed == null) return;
            var context = new CallbackContext(this, value ?? 1f);
            foreach (Action<CallbackContext> handler in performed.GetInvocationList())
            {
                try { handler(context); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public readonly struct CallbackContext
        {
            readonly object value;
            internal CallbackContext(InputAction action, object value) { this.action = action; this.value = value; }
            public InputAction action { get; }
            public TValue ReadValue<TValue>() where TValue : struct => value is TValue v ? v : default;
        }
    }

    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }

        public static InputActionReference Create(InputAction action)
        {
            var reference = CreateInstance<InputActionReference>();
            reference.action = action;
            reference.name = action.name;
            return reference;
        }
    }

    public class InputActionAsset : ScriptableObject
    {
        readonly List<InputAction> actions = new List<InputAction>();

        // Host-facing: adds an action to the asset, as the asset editor does.
        public InputAction AddAction(string name)
        {
            var action = new InputAction(name);
            actions.Add(action);
            return action;
        }

        // Finds by name, ignoring case; a "Map/Action" path matches on the part after the slash.
        public InputAction FindAction(string actionNameOrId)
        {
            string n = actionNameOrId.Substring(actionNameOrId.LastIndexOf('/') + 1);
            return actions.Find(a => string.Equals(a.name, n, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class PlayerInput : MonoBehaviour
    {
        public InputActionAsset actions { get; set; }
    }
}

namespace UnityEngine
{
    public enum KeyCode { None = 0, R = 114 }

    public static class Input
    {
        static readonly Dictionary<string, int> downFrame = new Dictionary<string, int>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        // Host-facing: a button ("Jump") or a key (its KeyCode name, "R") goes down for the next frame.
        public static void Press(string buttonOrKey) => downFrame[buttonOrKey] = Time.frameCount + 1;
        // Host-facing: holds a stick axis ("Horizontal", "Vertical") at the value until set again.
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        public static bool GetButtonDown(string buttonName) => downFrame.TryGetValue(buttonName, out int f) && f == Time.frameCount;
        public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
    }
}

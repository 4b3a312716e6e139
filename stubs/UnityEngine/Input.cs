// A stand-in for the Unity engine's old input class and for its Input System package. The devices
// behind them are the host's: see Host.Command.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        /// <summary>
        /// True during the frame after the key was pressed.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => Host.keysDown.Contains(key.ToString().ToLowerInvariant());
    }
}

namespace UnityEngine.InputSystem
{
    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }

        public static InputActionReference Create(InputAction action) => new InputActionReference { action = action };
    }

    /// <summary>
    /// A button bound to a control fires performed when it is pressed and canceled when it is
    /// released, only while enabled; "&lt;Mouse&gt;/position" reads the pointer in pixels.
    /// </summary>
    public class InputAction
    {
        internal static readonly List<InputAction> enabled = new List<InputAction>();
        internal readonly string binding;

        public event System.Action<CallbackContext> performed;
        public event System.Action<CallbackContext> canceled;

        public InputAction(string name = null, string binding = null)
        {
            this.binding = binding;
        }

        public void Enable()
        {
            if (!enabled.Contains(this)) enabled.Add(this);
        }

        public void Disable() => enabled.Remove(this);

        public T ReadValue<T>() where T : struct => (T)(object)Host.pointer;

        internal void Fire(bool pressed) => (pressed ? performed : canceled)?.Invoke(new CallbackContext());

        public struct CallbackContext
        {
        }
    }
}

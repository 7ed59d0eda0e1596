// Plain stand-in for the Unity Input System package: actions bound to keyboard and mouse controls
// that the host drives. Not the package; see README.md.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public struct InputBinding
    {
        [Flags]
        public enum DisplayStringOptions { DontIncludeInteractions = 1 }
    }

    /// <summary>A float value read from its bindings, raising performed and canceled while enabled.</summary>
    public class InputAction
    {
        private readonly List<Binding> _bindings = new List<Binding>();
        private float _value;

        public string name { get; }
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        /// <summary>The binding is a control path such as "&lt;Keyboard&gt;/w" or "&lt;Mouse&gt;/delta/x".</summary>
        public InputAction(string p_name, string p_binding = null)
        {
            name = p_name;
            if (p_binding != null) _bindings.Add(new Binding { Positive = p_binding });
        }

        /// <summary>A "1DAxis": its value is Positive minus Negative, set by With.</summary>
        public Binding AddCompositeBinding(string p_composite)
        {
            var binding = new Binding();
            _bindings.Add(binding);
            return binding;
        }

        /// <summary>Starts from 0: a control still held is performed at the next input update.</summary>
        public void Enable()
        {
            if (!InputSystem._actions.Contains(this)) InputSystem._actions.Add(this);
            _value = 0f;
        }

        /// <summary>Cancels the action if it is in progress.</summary>
        public void Disable()
        {
            InputSystem._actions.Remove(this);
            if (_value == 0f) return;
            _value = 0f;
            canceled?.Invoke(new CallbackContext(_value));
        }

        public T ReadValue<T>() where T : struct => (T)(object)_value;

        /// <summary>Each binding's key names, "W" or "Q/E" for an axis, joined by " | ".</summary>
        public string GetBindingDisplayString(InputBinding.DisplayStringOptions p_options = 0) =>
            string.Join(" | ", _bindings.Select(p_binding => p_binding.Negative == null ? KeyName(p_binding.Positive) : KeyName(p_binding.Negative) + "/" + KeyName(p_binding.Positive)));

        /// <summary>The path's last part in capitalised words: "leftShift" gives "Left Shift".</summary>
        private static string KeyName(string p_path) =>
            string.Concat(p_path.Substring(p_path.LastIndexOf('/') + 1).Select((p_char, p_index) => p_index == 0 ? char.ToUpper(p_char).ToString() : char.IsUpper(p_char) ? " " + p_char : p_char.ToString()));

        /// <summary>The binding whose value is the largest in size.</summary>
        private float Read() => _bindings.Select(p_binding => InputSystem.Read(p_binding.Positive) - InputSystem.Read(p_binding.Negative)).OrderByDescending(Math.Abs).FirstOrDefault();

        /// <summary>Performed on a change to or between non-zero values, canceled on a change to 0.</summary>
        internal void Refresh()
        {
            float previous = _value;
            _value = Read();
            if (_value == previous) return;
            if (_value != 0f) performed?.Invoke(new CallbackContext(_value));
            else canceled?.Invoke(new CallbackContext(_value));
        }

        public class Binding
        {
            public string Negative;
            public string Positive;

            /// <summary>Sets the "Negative" or "Positive" part.</summary>
            public Binding With(string p_name, string p_path)
            {
                if (p_name == "Negative") Negative = p_path;
                else Positive = p_path;
                return this;
            }
        }

        public readonly struct CallbackContext
        {
            private readonly float _value;
            internal CallbackContext(float p_value) { _value = p_value; }
            public T ReadValue<T>() where T : struct => (T)(object)_value;
        }
    }

    /// <summary>The keyboard and mouse, as control paths the host sets.</summary>
    public static class InputSystem
    {
        private static readonly Dictionary<string, float> _controls = new Dictionary<string, float>();
        internal static readonly List<InputAction> _actions = new List<InputAction>();

        public static void Press(string p_path) => SetControl(p_path, 1f);
        public static void Release(string p_path) => SetControl(p_path, 0f);

        /// <summary>Sets a control and at once updates the enabled actions, raising their events.</summary>
        public static void SetControl(string p_path, float p_value)
        {
            _controls[p_path] = p_value;
            Update();
        }

        /// <summary>The input update before the frame's Update: each enabled action takes up the controls.</summary>
        public static void Update()
        {
            foreach (InputAction action in _actions.ToArray()) action.Refresh();
        }

        internal static float Read(string p_path) => p_path != null && _controls.TryGetValue(p_path, out float value) ? value : 0f;

        /// <summary>The mouse stops: its delta controls go back to 0.</summary>
        public static void EndFrame()
        {
            foreach (string path in _controls.Keys.Where(p_path => p_path.StartsWith("<Mouse>/delta") && _controls[p_path] != 0f).ToArray()) SetControl(path, 0f);
        }

        public static void Reset()
        {
            _controls.Clear();
            _actions.Clear();
        }
    }
}

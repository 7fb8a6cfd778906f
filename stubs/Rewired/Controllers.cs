// Stand-in for Rewired's controllers: keyboard, mouse, joysticks (vibration recorded) and custom controllers fed by scripts.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Mouse = 1,
        Joystick = 2,
        Custom = 20
    }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        public string name { get; private set; }
        public int controllerId { get; private set; }
        public ControllerType controllerType { get; private set; }
        public Controller controller { get { return ReInput.controllers.GetController(controllerType, controllerId); } }

        public ControllerStatusChangedEventArgs(string name, int controllerId, ControllerType controllerType)
        {
            this.name = name;
            this.controllerId = controllerId;
            this.controllerType = controllerType;
        }
    }

    public abstract class Controller
    {
        public int id { get; internal set; }
        public string name { get; internal set; }
        public string hardwareName { get; internal set; }
        public string tag { get; set; }
        public ControllerType type { get; private set; }
        public bool enabled { get; set; } = true;

        internal Controller(ControllerType type, int id, string name)
        {
            this.type = type;
            this.id = id;
            this.name = hardwareName = name;
        }

        // A controller's buttons are held while input fed through ReInput.SetButton with this controller as source is down.
        public virtual bool GetAnyButton() { return ReInput.FedButtonHeld(this); }
        /// <summary>
        /// Always false for Keyboard and Joystick here, since neither overrides it; Rewired's
        /// controllers read the device's keys and buttons.
        /// </summary>
        public virtual bool GetButton(int index) { return false; }
        public virtual bool GetButtonById(int elementId) { return GetButton(elementId); }

        // Stand-in only: true when one of its inputs became active since the last frame (it becomes the last active controller).
        internal virtual bool TakeActivity() { return false; }

        public override string ToString() { return name; }
    }

    public abstract class ControllerWithAxes : Controller
    {
        internal ControllerWithAxes(ControllerType type, int id, string name) : base(type, id, name) { }
        /// <summary>
        /// Always 0 for Mouse and Joystick here, since neither overrides it; in Rewired they report
        /// movement, wheel and stick values.
        /// </summary>
        public virtual float GetAxis(int index) { return 0f; }
        public virtual float GetAxisById(int elementId) { return GetAxis(elementId); }
    }

    public sealed class Keyboard : Controller
    {
        internal Keyboard() : base(ControllerType.Keyboard, 0, "Keyboard") { }
    }

    public sealed class Mouse : ControllerWithAxes
    {
        private readonly bool[] _buttons = new bool[7];
        private readonly bool[] _prev = new bool[7];
        private Vector2? _position;

        internal Mouse() : base(ControllerType.Mouse, 0, "Mouse") { }

        // The stand-in's own mouse state (SetButton/SetScreenPosition) or else Unity's Input stand-in, as Rewired reads Unity's mouse.
        public Vector2 screenPosition
        {
            get
            {
                if (_position.HasValue) return _position.Value;
                object p = UnityInputBridge.Get("mousePosition");
                return p is Vector3 v ? (Vector2)v : p is Vector2 v2 ? v2 : Vector2.zero;
            }
        }

        public override bool GetButton(int index)
        {
            if (index < 0 || index >= _buttons.Length) return false;
            return _buttons[index] || UnityInputBridge.Call("GetMouseButton", index) is bool b && b;
        }
        /// <summary>
        /// Down and up compare with the state stored by the last TakeActivity call, not with the
        /// previous frame as Rewired's do, so they stay true until TakeActivity runs again.
        /// </summary>
        public bool GetButtonDown(int index) { return GetButton(index) && !Prev(index); }
        public bool GetButtonUp(int index) { return !GetButton(index) && Prev(index); }
        private bool Prev(int index) { return index >= 0 && index < _prev.Length && _prev[index]; }

        public override bool GetAnyButton()
        {
            for (int i = 0; i < _buttons.Length; i++) if (GetButton(i)) return true;
            return base.GetAnyButton();
        }

        public void SetButton(int index, bool down) { _buttons[index] = down; }
        public void SetScreenPosition(Vector2 position) { _position = position; }

        internal override bool TakeActivity()
        {
            bool active = false;
            for (int i = 0; i < _buttons.Length; i++)
            {
                bool now = GetButton(i);
                if (now && !_prev[i]) active = true;
                _prev[i] = now;
            }
            return active;
        }
    }

    public sealed class Joystick : ControllerWithAxes
    {
        public struct VibrationEvent
        {
            public int motorIndex;
            public float motorLevel;
            public float duration;
            public bool stopOtherMotors;
            public float time;
        }

        private readonly float[] _levels;
        private readonly float[] _until;
        /// <summary>
        /// A stub-only record: Rewired's Joystick has no such list. Every call lands here, even
        /// calls that the checks below then ignore.
        /// </summary>
        public readonly List<VibrationEvent> vibrationHistory = new List<VibrationEvent>();

        public bool supportsVibration { get; private set; }
        public int vibrationMotorCount { get { return _levels.Length; } }

        internal Joystick(int id, string name, bool supportsVibration, int motorCount) : base(ControllerType.Joystick, id, name)
        {
            this.supportsVibration = supportsVibration;
            int n = supportsVibration ? Math.Max(0, motorCount) : 0;
            _levels = new float[n];
            _until = new float[n];
        }

        public void SetVibration(int motorIndex, float motorLevel) { SetVibration(motorIndex, motorLevel, 0f, false); }
        public void SetVibration(int motorIndex, float motorLevel, bool stopOtherMotors) { SetVibration(motorIndex, motorLevel, 0f, stopOtherMotors); }
        public void SetVibration(int motorIndex, float motorLevel, float duration) { SetVibration(motorIndex, motorLevel, duration, false); }

        // Duration 0 vibrates until changed; otherwise the motor stops after duration seconds of real time.
        public void SetVibration(int motorIndex, float motorLevel, float duration, bool stopOtherMotors)
        {
            vibrationHistory.Add(new VibrationEvent { motorIndex = motorIndex, motorLevel = motorLevel, duration = duration, stopOtherMotors = stopOtherMotors, time = Time.unscaledTime });
            if (!supportsVibration || motorIndex < 0 || motorIndex >= _levels.Length) return;
            if (stopOtherMotors) StopVibration();
            _levels[motorIndex] = Mathf.Clamp01(motorLevel);
            _until[motorIndex] = duration > 0f ? Time.unscaledTime + duration : 0f;
        }

        public void SetVibration(float leftMotorLevel, float rightMotorLevel)
        {
            SetVibration(0, leftMotorLevel);
            SetVibration(1, rightMotorLevel);
        }

        public float GetVibration(int motorIndex)
        {
            return motorIndex >= 0 && motorIndex < _levels.Length ? _levels[motorIndex] : 0f;
        }

        public void StopVibration()
        {
            for (int i = 0; i < _levels.Length; i++) _levels[i] = _until[i] = 0f;
        }

        internal void TickVibration()
        {
            for (int i = 0; i < _levels.Length; i++)
                if (_until[i] > 0f && Time.unscaledTime >= _until[i]) _levels[i] = _until[i] = 0f;
        }
    }

    // Element values set by scripts (usually in ReInput.InputSourceUpdateEvent) feed the owning players' actions.
    // Element -> action: by default element id N drives action id N (1:1); MapElement binds an element to one or more actions
    // instead (as maps of several categories bind the same button: only the actions of enabled categories read).
    public sealed class CustomController : ControllerWithAxes
    {
        private readonly Dictionary<int, float> _values = new Dictionary<int, float>();
        private readonly Dictionary<int, float> _prevValues = new Dictionary<int, float>();
        private readonly HashSet<int> _buttonIds = new HashSet<int>();
        private readonly Dictionary<int, List<KeyValuePair<int, float>>> _elementMap = new Dictionary<int, List<KeyValuePair<int, float>>>();
        private int[] _axisIds, _buttonIdsByIndex;

        internal CustomController(int id, string name, string tag) : base(ControllerType.Custom, id, name) { this.tag = tag; }

        // Stand-in only: the element ids of the axes and buttons by index (as the Rewired editor defines them); default: index == id.
        public void SetElementIds(int[] axisIds, int[] buttonIds)
        {
            _axisIds = axisIds;
            _buttonIdsByIndex = buttonIds;
        }

        // Stand-in only: element elementId drives action actionId (too), its value multiplied by scale (-1 for a negative direction).
        public void MapElement(int elementId, int actionId, float scale = 1f)
        {
            if (!_elementMap.TryGetValue(elementId, out var list)) _elementMap[elementId] = list = new List<KeyValuePair<int, float>>();
            list.RemoveAll(m => m.Key == actionId);
            list.Add(new KeyValuePair<int, float>(actionId, scale));
        }

        // Stand-in only: element elementId drives no action.
        public void UnmapElement(int elementId) { _elementMap[elementId] = new List<KeyValuePair<int, float>>(); }

        private int AxisId(int index) { return _axisIds != null && index >= 0 && index < _axisIds.Length ? _axisIds[index] : index; }
        private int ButtonId(int index) { return _buttonIdsByIndex != null && index >= 0 && index < _buttonIdsByIndex.Length ? _buttonIdsByIndex[index] : index; }

        /// <summary>
        /// Only the by-id axis setter exists here; Rewired's CustomController also offers
        /// SetAxisValue by index.
        /// </summary>
        public void SetAxisValueById(int elementId, float value) { _values[elementId] = Mathf.Clamp(value, -1f, 1f); }
        public void SetButtonValue(int index, bool value) { SetButtonValueById(ButtonId(index), value); }
        public void SetButtonValueById(int elementId, bool value)
        {
            _buttonIds.Add(elementId);
            _values[elementId] = value ? 1f : 0f;
        }

        public override float GetAxis(int index) { return GetAxisById(AxisId(index)); }
        public override float GetAxisById(int elementId) { return _values.TryGetValue(elementId, out float v) ? v : 0f; }
        public override bool GetButton(int index) { return GetButtonById(ButtonId(index)); }
        public override bool GetButtonById(int elementId) { return _values.TryGetValue(elementId, out float v) && v != 0f; }

        public override bool GetAnyButton()
        {
            foreach (int b in _buttonIds) if (GetButtonById(b)) return true;
            return base.GetAnyButton();
        }

        internal IEnumerable<KeyValuePair<int, float>> ActionValues()
        {
            foreach (var e in _values)
            {
                if (e.Value == 0f) continue;
                if (_elementMap.TryGetValue(e.Key, out var maps))
                    foreach (var m in maps) yield return new KeyValuePair<int, float>(m.Key, e.Value * m.Value);
                else yield return e;
            }
        }

        internal override bool TakeActivity()
        {
            bool active = false;
            foreach (var e in _values)
                if (e.Value != 0f && (!_prevValues.TryGetValue(e.Key, out float p) || p != e.Value)) active = true;
            _prevValues.Clear();
            foreach (var e in _values) _prevValues[e.Key] = e.Value;
            return active;
        }
    }

    // Rewired reads Unity's own mouse and touches; the stand-in reaches the UnityEngine.Input stand-in by name when there is one.
    internal static class UnityInputBridge
    {
        private static readonly Type _input = typeof(ReInput).Assembly.GetType("UnityEngine.Input");

        internal static object Get(string property)
        {
            PropertyInfo p = _input?.GetProperty(property, BindingFlags.Public | BindingFlags.Static);
            return p?.GetValue(null);
        }

        internal static object Call(string method, int arg)
        {
            MethodInfo m = _input?.GetMethod(method, BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(int) }, null);
            return m?.Invoke(null, new object[] { arg });
        }
    }
}

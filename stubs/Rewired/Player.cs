// Stand-in for Rewired's Player: action values per frame, input event delegates, its controllers and map categories.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum UpdateLoopType
    {
        Update = 0,
        FixedUpdate = 1,
        OnGUI = 2
    }

    /// <summary>
    /// Only plain press, release and axis event types exist in this stub; Rewired also defines
    /// timed, single-press, double-press and repeating button events, which cannot be subscribed to
    /// here.
    /// </summary>
    public enum InputActionEventType
    {
        Update = 0,
        ButtonPressed,
        ButtonJustPressed,
        ButtonUnpressed,
        ButtonJustReleased,
        NegativeButtonPressed,
        NegativeButtonJustPressed,
        NegativeButtonUnpressed,
        NegativeButtonJustReleased,
        AxisActive,
        AxisInactive,
        AxisActiveOrJustInactive,
        AxisRawActive,
        AxisRawInactive,
        AxisRawActiveOrJustInactive
    }

    public struct InputActionEventData
    {
        public int playerId { get; private set; }
        public int actionId { get; private set; }
        public InputActionEventType eventType { get; private set; }
        public UpdateLoopType updateLoop { get; private set; }

        internal InputActionEventData(int playerId, int actionId, InputActionEventType eventType, UpdateLoopType updateLoop)
        {
            this.playerId = playerId;
            this.actionId = actionId;
            this.eventType = eventType;
            this.updateLoop = updateLoop;
        }

        public Player player { get { return ReInput.players.GetPlayer(playerId); } }
        public string actionName { get { return ReInput.GetActionName(actionId); } }
        private bool Fixed { get { return updateLoop == UpdateLoopType.FixedUpdate; } }

        public bool GetButton() { return Player.Pressed(player.Value(actionId)); }
        public bool GetButtonDown() { return GetButton() && !Player.Pressed(player.Prev(actionId, Fixed)); }
        public bool GetButtonUp() { return !GetButton() && Player.Pressed(player.Prev(actionId, Fixed)); }
        public bool GetButtonPrev() { return Player.Pressed(player.Prev(actionId, Fixed)); }
        public bool GetNegativeButton() { return Player.NegativePressed(player.Value(actionId)); }
        public bool GetNegativeButtonDown() { return GetNegativeButton() && !Player.NegativePressed(player.Prev(actionId, Fixed)); }
        public bool GetNegativeButtonUp() { return !GetNegativeButton() && Player.NegativePressed(player.Prev(actionId, Fixed)); }
        public float GetAxis() { return player.Value(actionId); }
        /// <summary>
        /// The raw read returns the same stored value as GetAxis in this stub, whereas Rewired's
        /// raw value leaves out the action's Input Behavior processing.
        /// </summary>
        public float GetAxisRaw() { return player.Value(actionId); }
        public float GetAxisPrev() { return player.Prev(actionId, Fixed); }
        public float GetAxisDelta() { return GetAxis() - GetAxisPrev(); }
    }

    public sealed class Player
    {
        internal sealed class Feed
        {
            public float value;
            public bool button;
            public Controller source;
            public bool pending;
        }

        internal sealed class Listener
        {
            public Action<InputActionEventData> callback;
            public UpdateLoopType loop;
            public InputActionEventType type;
            public int actionId;
            public bool removed;
        }

        public int id { get; private set; }
        public string name { get; set; }
        public string descriptiveName { get; set; }
        public ControllerHelper controllers { get; private set; }

        internal readonly Dictionary<int, Feed> _feeds = new Dictionary<int, Feed>();
        private Dictionary<int, float> _cur = new Dictionary<int, float>();
        private Dictionary<int, float> _prev = new Dictionary<int, float>();
        private Dictionary<int, float> _fixedPrev = new Dictionary<int, float>();
        private readonly List<Listener> _listeners = new List<Listener>();

        internal Player(int id, string name)
        {
            this.id = id;
            this.name = descriptiveName = name;
            controllers = new ControllerHelper(this);
        }

        // An action reads as a button when its value is >= 0.5 (negative button: <= -0.5), like an axis used as a button.
        internal static bool Pressed(float v) { return v >= 0.5f; }
        internal static bool NegativePressed(float v) { return v <= -0.5f; }

        internal float Value(int actionId) { return _cur.TryGetValue(actionId, out float v) ? v : 0f; }
        internal float Prev(int actionId, bool fixedLoop)
        {
            return (fixedLoop ? _fixedPrev : _prev).TryGetValue(actionId, out float v) ? v : 0f;
        }
        private float Prev(int actionId) { return Prev(actionId, Time.inFixedTimeStep); }

        public bool GetButton(int actionId) { return Pressed(Value(actionId)); }
        public bool GetButton(string actionName) { return GetButton(ReInput.ActionId(actionName)); }
        public bool GetButtonDown(int actionId) { return Pressed(Value(actionId)) && !Pressed(Prev(actionId)); }
        public bool GetButtonDown(string actionName) { return GetButtonDown(ReInput.ActionId(actionName)); }
        public bool GetButtonUp(int actionId) { return !Pressed(Value(actionId)) && Pressed(Prev(actionId)); }
        public bool GetButtonUp(string actionName) { return GetButtonUp(ReInput.ActionId(actionName)); }
        public bool GetButtonPrev(int actionId) { return Pressed(Prev(actionId)); }
        public bool GetButtonPrev(string actionName) { return GetButtonPrev(ReInput.ActionId(actionName)); }
        public bool GetNegativeButton(int actionId) { return NegativePressed(Value(actionId)); }
        public bool GetNegativeButton(string actionName) { return GetNegativeButton(ReInput.ActionId(actionName)); }
        public bool GetNegativeButtonDown(int actionId) { return NegativePressed(Value(actionId)) && !NegativePressed(Prev(actionId)); }
        public bool GetNegativeButtonDown(string actionName) { return GetNegativeButtonDown(ReInput.ActionId(actionName)); }
        public bool GetNegativeButtonUp(int actionId) { return !NegativePressed(Value(actionId)) && NegativePressed(Prev(actionId)); }
        public bool GetNegativeButtonUp(string actionName) { return GetNegativeButtonUp(ReInput.ActionId(actionName)); }
        /// <summary>
        /// Axis reads return the fed or merged value as it is in this stub. Rewired applies Input
        /// Behavior processing such as sensitivity and digital axis gravity and snap, and none of
        /// that happens here, so GetAxis and GetAxisRaw always agree.
        /// </summary>
        public float GetAxis(int actionId) { return Value(actionId); }
        public float GetAxis(string actionName) { return GetAxis(ReInput.ActionId(actionName)); }
        public float GetAxisRaw(int actionId) { return Value(actionId); }
        public float GetAxisRaw(string actionName) { return GetAxisRaw(ReInput.ActionId(actionName)); }
        public float GetAxisPrev(int actionId) { return Prev(actionId); }
        public float GetAxisPrev(string actionName) { return GetAxisPrev(ReInput.ActionId(actionName)); }
        public float GetAxisDelta(int actionId) { return Value(actionId) - Prev(actionId); }
        public float GetAxisDelta(string actionName) { return GetAxisDelta(ReInput.ActionId(actionName)); }

        public bool GetAnyButton()
        {
            foreach (var e in _cur) if (Pressed(e.Value)) return true;
            return false;
        }

        public void AddInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, InputActionEventType eventType, int actionId)
        {
            Add(callback, updateLoop, eventType, actionId);
        }

        private void Add(Action<InputActionEventData> callback, UpdateLoopType loop, InputActionEventType type, int actionId)
        {
            if (callback == null) throw new ArgumentNullException("callback");
            if (actionId == ReInput.UnknownAction) return;
            _listeners.Add(new Listener { callback = callback, loop = loop, type = type, actionId = actionId });
        }

        public void RemoveInputEventDelegate(Action<InputActionEventData> callback) { Remove(callback, null, null, null); }
        public void RemoveInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, InputActionEventType eventType, int actionId)
        {
            Remove(callback, updateLoop, eventType, actionId);
        }
        private void Remove(Action<InputActionEventData> callback, UpdateLoopType? loop, InputActionEventType? type, int? actionId)
        {
            for (int i = _listeners.Count - 1; i >= 0; i--)
            {
                Listener l = _listeners[i];
                if (!Equals(l.callback, callback) || (loop.HasValue && l.loop != loop.Value)) continue;
                if ((type.HasValue && l.type != type.Value) || (actionId.HasValue && l.actionId != actionId.Value)) continue;
                l.removed = true;
                _listeners.RemoveAt(i);
            }
        }

        private static bool Matches(InputActionEventType type, float c, float p)
        {
            switch (type)
            {
                case InputActionEventType.Update: return true;
                case InputActionEventType.ButtonPressed: return Pressed(c);
                case InputActionEventType.ButtonJustPressed: return Pressed(c) && !Pressed(p);
                case InputActionEventType.ButtonUnpressed: return !Pressed(c);
                case InputActionEventType.ButtonJustReleased: return !Pressed(c) && Pressed(p);
                case InputActionEventType.NegativeButtonPressed: return NegativePressed(c);
                case InputActionEventType.NegativeButtonJustPressed: return NegativePressed(c) && !NegativePressed(p);
                case InputActionEventType.NegativeButtonUnpressed: return !NegativePressed(c);
                case InputActionEventType.NegativeButtonJustReleased: return !NegativePressed(c) && NegativePressed(p);
                case InputActionEventType.AxisActive:
                case InputActionEventType.AxisRawActive: return c != 0f;
                case InputActionEventType.AxisInactive:
                case InputActionEventType.AxisRawInactive: return c == 0f;
                default: return c != 0f || p != 0f;
            }
        }

        // Recomputes this frame's action values: fed input and the custom controllers' elements, in enabled map categories only.
        internal void Advance()
        {
            var t = _prev;
            _prev = _cur;
            _cur = t;
            _cur.Clear();
            foreach (var f in _feeds) f.Value.pending = false;
            foreach (var f in _feeds)
                if (f.Value.source.enabled && ActionEnabled(f.Key, f.Value.source.type)) Merge(f.Key, f.Value.value);
            foreach (Controller c in controllers._list)
            {
                if (!(c is CustomController cc) || !cc.enabled) continue;
                foreach (var e in cc.ActionValues())
                    if (ActionEnabled(e.Key, ControllerType.Custom)) Merge(e.Key, e.Value);
            }
        }

        private void Merge(int actionId, float value)
        {
            if (!_cur.TryGetValue(actionId, out float old) || Math.Abs(value) > Math.Abs(old)) _cur[actionId] = value;
        }

        internal bool ActionEnabled(int actionId, ControllerType type)
        {
            List<int> cats = ReInput.ActionCategories(actionId);
            if (cats == null) return true;
            foreach (int c in cats) if (controllers.maps.IsCategoryEnabled(type, c)) return true;
            return false;
        }

        internal void Dispatch(UpdateLoopType loop)
        {
            if (_listeners.Count == 0) return;
            Dictionary<int, float> prev = loop == UpdateLoopType.FixedUpdate ? _fixedPrev : _prev;
            List<int> all = null;
            foreach (Listener l in _listeners.ToArray())
            {
                if (l.removed || l.loop != loop) continue;
                if (l.actionId >= 0) { Fire(l, l.actionId, prev); continue; }
                if (all == null) all = ReInput.ActionIds(_cur.Keys, prev.Keys);
                foreach (int a in all)
                {
                    if (l.removed) break;
                    Fire(l, a, prev);
                }
            }
        }

        private void Fire(Listener l, int actionId, Dictionary<int, float> prev)
        {
            float p;
            prev.TryGetValue(actionId, out p);
            if (!Matches(l.type, Value(actionId), p)) return;
            try { l.callback(new InputActionEventData(id, actionId, l.type, l.loop)); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal void EndFixedStep()
        {
            _fixedPrev.Clear();
            foreach (var e in _cur) _fixedPrev[e.Key] = e.Value;
        }

        public sealed class ControllerHelper
        {
            private readonly Player _player;
            internal readonly List<Controller> _list = new List<Controller>();
            internal Controller _lastActive;

            public MapHelper maps { get; private set; }

            internal ControllerHelper(Player player)
            {
                _player = player;
                maps = new MapHelper();
            }

            public bool hasKeyboard { get { return _list.Contains(ReInput.controllers.Keyboard); } }
            public bool hasMouse { get { return _list.Contains(ReInput.controllers.Mouse); } }
            public Keyboard Keyboard { get { return hasKeyboard ? ReInput.controllers.Keyboard : null; } }
            public Mouse Mouse { get { return hasMouse ? ReInput.controllers.Mouse : null; } }
            public IList<Joystick> Joysticks { get { return _list.FindAll(c => c is Joystick).ConvertAll(c => (Joystick)c); } }
            public int joystickCount { get { return Joysticks.Count; } }
            public IList<CustomController> CustomControllers { get { return _list.FindAll(c => c is CustomController).ConvertAll(c => (CustomController)c); } }
            public int customControllerCount { get { return CustomControllers.Count; } }
            public IEnumerable<Controller> Controllers { get { return _list.ToArray(); } }
            public int controllerCount { get { return _list.Count; } }

            public bool ContainsController(Controller controller) { return controller != null && _list.Contains(controller); }
            public bool ContainsController(ControllerType controllerType, int controllerId) { return GetController(controllerType, controllerId) != null; }

            public Controller GetController(ControllerType controllerType, int controllerId)
            {
                return _list.Find(c => c.type == controllerType && c.id == controllerId);
            }

            public Controller GetControllerWithTag(ControllerType controllerType, string tag)
            {
                return _list.Find(c => c.type == controllerType && c.tag == tag);
            }

            // A custom controller asked for by tag that was never declared is created and assigned here, standing in for
            // the custom controllers the game's Rewired data assigns to its players.
            public T GetControllerWithTag<T>(string tag) where T : Controller
            {
                foreach (Controller c in _list) if (c is T t && c.tag == tag) return t;
                if (typeof(T) == typeof(CustomController))
                    return ReInput.controllers.AddCustomController(tag, tag, _player.id) as T;
                return null;
            }

            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (controller == null) return;
                if (removeFromOtherPlayers)
                    foreach (Player p in ReInput.players.GetPlayers(true)) if (p != _player) p.controllers.RemoveController(controller);
                if (!_list.Contains(controller)) _list.Add(controller);
            }

            public bool RemoveController(Controller controller)
            {
                if (_lastActive == controller) _lastActive = null;
                return _list.Remove(controller);
            }

            public Controller GetLastActiveController() { return _lastActive; }

            // Maps exist for every controller type, category and layout; all start enabled (SetAllMapsEnabled changes that default).
            public sealed class MapHelper
            {
                private const int AllLayouts = int.MinValue;
                private static readonly ControllerType[] _types = { ControllerType.Keyboard, ControllerType.Mouse, ControllerType.Joystick, ControllerType.Custom };
                private readonly Dictionary<(ControllerType, int, int), bool> _states = new Dictionary<(ControllerType, int, int), bool>();
                private bool _default = true;

                internal MapHelper() { }

                public void SetAllMapsEnabled(bool state)
                {
                    _states.Clear();
                    _default = state;
                }

                public void SetMapsEnabled(bool state, int categoryId)
                {
                    foreach (ControllerType t in _types) SetMapsEnabled(state, t, categoryId);
                }
                public void SetMapsEnabled(bool state, string categoryName) { SetMapsEnabled(state, ReInput.MapCategoryId(categoryName)); }
                public void SetMapsEnabled(bool state, int categoryId, int layoutId)
                {
                    foreach (ControllerType t in _types) SetMapsEnabled(state, t, categoryId, layoutId);
                }
                public void SetMapsEnabled(bool state, ControllerType controllerType, string categoryName)
                {
                    SetMapsEnabled(state, controllerType, ReInput.MapCategoryId(categoryName));
                }

                public void SetMapsEnabled(bool state, ControllerType controllerType, int categoryId)
                {
                    foreach (var k in new List<(ControllerType, int, int)>(_states.Keys))
                        if (k.Item1 == controllerType && k.Item2 == categoryId) _states.Remove(k);
                    _states[(controllerType, categoryId, AllLayouts)] = state;
                }

                public void SetMapsEnabled(bool state, ControllerType controllerType, int categoryId, int layoutId)
                {
                    _states[(controllerType, categoryId, layoutId)] = state;
                }

                // Stand-in only: the state of the map of that controller type, category and layout.
                public bool IsMapEnabled(ControllerType controllerType, int categoryId, int layoutId)
                {
                    if (_states.TryGetValue((controllerType, categoryId, layoutId), out bool s)) return s;
                    return Fallback(controllerType, categoryId);
                }

                // Stand-in only: true when some layout of that category is enabled for the controller type (its actions read).
                public bool IsCategoryEnabled(ControllerType controllerType, int categoryId)
                {
                    if (Fallback(controllerType, categoryId)) return true;
                    foreach (var e in _states)
                        if (e.Value && e.Key.Item1 == controllerType && e.Key.Item2 == categoryId) return true;
                    return false;
                }

                // Stand-in only: true when the category is enabled for any controller type.
                public bool IsCategoryEnabled(int categoryId)
                {
                    foreach (ControllerType t in _types) if (IsCategoryEnabled(t, categoryId)) return true;
                    return false;
                }

                private bool Fallback(ControllerType controllerType, int categoryId)
                {
                    return _states.TryGetValue((controllerType, categoryId, AllLayouts), out bool s) ? s : _default;
                }
            }
        }
    }
}

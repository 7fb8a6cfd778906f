// Stand-in for Rewired's ReInput: players, controllers, touch and the input update that runs before the scripts' Update, fed by the host's --input file and tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        internal const int UnknownAction = int.MinValue;
        public const int SystemPlayerId = 9999999;

        private sealed class ActionDef
        {
            public int id;
            public string name;
            public string category;
        }

        private struct Queued
        {
            public int frame, seq, playerId;
            public string action, kind;
            public float value;
            public Controller source;
        }

        private static readonly Dictionary<int, ActionDef> _actions = new Dictionary<int, ActionDef>();
        private static readonly Dictionary<string, int> _actionNames = new Dictionary<string, int>(StringComparer.Ordinal);
        private static readonly Dictionary<int, string> _mapCategories = new Dictionary<int, string>();
        private static readonly List<Queued> _queue = new List<Queued>();
        private static readonly HashSet<string> _reported = new HashSet<string>();
        private static int _seq;
        private static Controller _pendingActive;

        public static bool isReady { get { return true; } }
        public static PlayerHelper players { get; private set; }
        public static ControllerHelper controllers { get; private set; }
        public static TouchInputHelper touch { get; private set; }

        // Fired each frame before input is read: scripts push their custom controllers' element values here.
        public static event Action InputSourceUpdateEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;

        static ReInput()
        {
            Clear();
            PlayerLoop.earlyUpdate += EarlyUpdate;
            PlayerLoop.fixedStep += FixedStep;
            PlayerLoop.reset += Clear;
        }

        private static void Clear()
        {
            _actions.Clear();
            _actionNames.Clear();
            _mapCategories.Clear();
            _queue.Clear();
            _reported.Clear();
            _seq = 0;
            _pendingActive = null;
            InputSourceUpdateEvent = null;
            ControllerConnectedEvent = null;
            controllers = new ControllerHelper();
            touch = new TouchInputHelper();
            players = new PlayerHelper(controllers);
        }

        // ---- Stand-in only: the action table (the game's Rewired data; ids and names from src's RewiredConsts) ----

        // category: the map categories whose maps hold the action, as ids or names (see DefineMapCategory; case, spaces and
        // underscores ignored), separated by ','. The action reads only while one of them is enabled for the controller the
        // input comes from. Null, or no name that is a map category: the action is in no map and always reads.
        // Defining an id again adds the name as another name for it (the first stays its name) and replaces a non-null category.
        public static void DefineAction(int id, string name, string category = null)
        {
            if (!_actions.TryGetValue(id, out ActionDef def)) _actions[id] = def = new ActionDef { id = id };
            if (!string.IsNullOrEmpty(name))
            {
                _actionNames[name] = id;
                if (def.name == null) def.name = name;
            }
            if (category != null) def.category = category;
        }

        public static void DefineMapCategory(int id, string name) { _mapCategories[id] = name; }

        public static void DefinePlayer(int id, string name)
        {
            Player p = players.GetPlayer(id);
            p.name = p.descriptiveName = name;
        }

        public static string GetActionName(int actionId)
        {
            return _actions.TryGetValue(actionId, out ActionDef d) && d.name != null ? d.name : string.Empty;
        }

        internal static int ActionId(string name)
        {
            if (name != null && _actionNames.TryGetValue(name, out int id)) return id;
            if (_reported.Add("action " + name)) Debug.LogError("Rewired: there is no action named \"" + name + "\".");
            return UnknownAction;
        }

        // Stand-in only: true when an action has that name (the input module skips its unnamed actions quietly).
        internal static bool HasAction(string name) { return name != null && _actionNames.ContainsKey(name); }

        private static int ParseAction(string idOrName)
        {
            if (int.TryParse(idOrName, NumberStyles.Integer, CultureInfo.InvariantCulture, out int id)) return id;
            return idOrName != null && _actionNames.TryGetValue(idOrName, out id) ? id : UnknownAction;
        }

        private static int RequireAction(string name)
        {
            int id = ParseAction(name);
            if (id == UnknownAction) throw new ArgumentException("Rewired stand-in: no action named \"" + name + "\" (DefineAction it first).");
            return id;
        }

        private static string Normalize(string s) { return s.Replace(" ", "").Replace("_", "").ToLowerInvariant(); }

        private static int ResolveCategory(string token)
        {
            token = token.Trim();
            if (int.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out int id)) return id;
            string key = Normalize(token);
            foreach (var e in _mapCategories) if (Normalize(e.Value) == key) return e.Key;
            return UnknownAction;
        }

        internal static int MapCategoryId(string name)
        {
            int id = ResolveCategory(name ?? string.Empty);
            if (id == UnknownAction && _reported.Add("category " + name)) Debug.LogError("Rewired: there is no map category named \"" + name + "\".");
            return id;
        }

        internal static List<int> ActionCategories(int actionId)
        {
            if (!_actions.TryGetValue(actionId, out ActionDef d) || string.IsNullOrEmpty(d.category)) return null;
            List<int> ids = null;
            foreach (string token in d.category.Split(','))
            {
                int c = ResolveCategory(token);
                if (c != UnknownAction) (ids ?? (ids = new List<int>())).Add(c);
            }
            return ids;
        }

        internal static List<int> ActionIds(IEnumerable<int> a, IEnumerable<int> b)
        {
            var set = new SortedSet<int>(_actions.Keys);
            set.UnionWith(a);
            set.UnionWith(b);
            return new List<int>(set);
        }

        // ---- Stand-in only: feeding input ----

        // A value fed here holds until changed. It comes from source, or else from the last active controller (the keyboard
        // before any controller was active); a non-zero value makes its source the last active controller at the next input update.
        public static void SetButton(int playerId, int actionId, bool down, Controller source = null)
        {
            Feed(players.GetPlayer(playerId), actionId, down ? 1f : 0f, true, source);
        }
        public static void SetButton(int playerId, string actionName, bool down, Controller source = null)
        {
            SetButton(playerId, RequireAction(actionName), down, source);
        }
        public static void SetAxis(int playerId, int actionId, float value, Controller source = null)
        {
            Feed(players.GetPlayer(playerId), actionId, Mathf.Clamp(value, -1f, 1f), false, source);
        }
        public static void SetAxis(int playerId, string actionName, float value, Controller source = null)
        {
            SetAxis(playerId, RequireAction(actionName), value, source);
        }

        // Down for exactly the next frame.
        public static void TapButton(int playerId, int actionId, Controller source = null)
        {
            SetButton(playerId, actionId, true, source);
            QueueInput(Time.frameCount + 2, playerId, actionId.ToString(CultureInfo.InvariantCulture), "up");
        }
        public static void TapButton(int playerId, string actionName, Controller source = null)
        {
            TapButton(playerId, RequireAction(actionName), source);
        }

        private static void Feed(Player p, int actionId, float value, bool button, Controller source)
        {
            if (source == null) source = controllers.lastActive ?? controllers.Keyboard;
            if (value == 0f)
            {
                p._feeds.Remove(actionId);
                return;
            }
            p._feeds[actionId] = new Player.Feed { value = value, button = button, source = source, pending = true };
            p.controllers._lastActive = source;
            _pendingActive = source;
        }

        internal static bool FedButtonHeld(Controller c)
        {
            foreach (Player p in players.All())
                foreach (var f in p._feeds.Values) if (f.button && f.source == c && f.value != 0f) return true;
            return false;
        }

        // kind: "down", "up" or "axis" (with value). Applied at the input update of the frame whose Time.frameCount is frame
        // (the first frame run is 1); an "up" that would release a "down" no frame has seen yet waits one frame.
        // source: the controller the input comes from (null: the last active controller, else the keyboard).
        public static void QueueInput(int frame, int playerId, string actionIdOrName, string kind, float value = 0f, Controller source = null)
        {
            kind = kind == null ? null : kind.Trim().ToLowerInvariant();
            if (kind != "down" && kind != "up" && kind != "axis") throw new ArgumentException("Rewired stand-in: input kind must be down, up or axis, not \"" + kind + "\".");
            _queue.Add(new Queued { frame = frame, seq = _seq++, playerId = playerId, action = actionIdOrName, kind = kind, value = value, source = source });
        }

        // The host's --input file, for player 0: `<frame> <action id or name> down|up` or `<frame> <action> axis <value>`
        // per line; blank lines and text after '#' are ignored.
        // source: the controller the file's input comes from (as QueueInput).
        public static int LoadInputFile(string path, Controller source = null)
        {
            int count = 0, lineNo = 0;
            foreach (string raw in File.ReadAllLines(path))
            {
                lineNo++;
                string line = raw;
                int hash = line.IndexOf('#');
                if (hash >= 0) line = line.Substring(0, hash);
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0) continue;
                string kind = parts.Length > 2 ? parts[2].ToLowerInvariant() : null;
                int frame = 0;
                float value = 0f;
                bool ok = parts.Length >= 3 && int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out frame) && frame >= 0;
                if (ok && kind == "axis") ok = parts.Length == 4 && float.TryParse(parts[3], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
                else if (ok) ok = parts.Length == 3 && (kind == "down" || kind == "up");
                if (!ok) throw new FormatException(path + ":" + lineNo + ": expected `<frame> <action> down|up` or `<frame> <action> axis <value>`, got `" + raw.Trim() + "`");
                QueueInput(frame, 0, parts[1], kind, value, source);
                count++;
            }
            return count;
        }

        private static void ApplyQueue()
        {
            if (_queue.Count == 0) return;
            int now = Time.frameCount;
            List<Queued> due = _queue.FindAll(q => q.frame <= now);
            if (due.Count == 0) return;
            _queue.RemoveAll(q => q.frame <= now);
            due.Sort((a, b) => a.frame != b.frame ? a.frame.CompareTo(b.frame) : a.seq.CompareTo(b.seq));
            foreach (Queued q in due)
            {
                int action = ParseAction(q.action);
                if (action == UnknownAction)
                {
                    PlayerLoop.Print("[rewired] input at frame " + q.frame + ": no action \"" + q.action + "\"");
                    continue;
                }
                Player p = players.GetPlayer(q.playerId);
                if (q.kind == "up")
                {
                    if (p._feeds.TryGetValue(action, out Player.Feed f) && f.pending)
                    {
                        Queued later = q;
                        later.frame = now + 1;
                        _queue.Add(later);
                        continue;
                    }
                    Feed(p, action, 0f, true, q.source);
                }
                else if (q.kind == "down") Feed(p, action, 1f, true, q.source);
                else Feed(p, action, Mathf.Clamp(q.value, -1f, 1f), false, q.source);
            }
        }

        // ---- The input update ----

        private static void EarlyUpdate()
        {
            if (InputSourceUpdateEvent != null)
                foreach (Action handler in InputSourceUpdateEvent.GetInvocationList())
                {
                    try { handler(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            ApplyQueue();
            foreach (Joystick j in controllers._joysticks) j.TickVibration();
            Controller active = null;
            Player[] all = players.All();
            foreach (Controller c in controllers.All())
            {
                if (!c.enabled || !c.TakeActivity()) continue;
                active = c;
                foreach (Player p in all) if (p.controllers.ContainsController(c)) p.controllers._lastActive = c;
            }
            if (_pendingActive != null) active = _pendingActive;
            _pendingActive = null;
            foreach (Player p in all) p.Advance();
            if (active != null) controllers.SetLastActiveController(active);
            foreach (Player p in all) p.Dispatch(UpdateLoopType.Update);
        }

        private static void FixedStep()
        {
            foreach (Player p in players.All())
            {
                p.Dispatch(UpdateLoopType.FixedUpdate);
                p.EndFixedStep();
            }
        }

        public sealed class PlayerHelper
        {
            private readonly SortedDictionary<int, Player> _players = new SortedDictionary<int, Player>();

            internal PlayerHelper(ControllerHelper controllers)
            {
                Player p0 = Create(0);
                p0.controllers._list.Add(controllers.Keyboard);
                p0.controllers._list.Add(controllers.Mouse);
                Create(SystemPlayerId);
            }

            private Player Create(int id)
            {
                var p = new Player(id, id == SystemPlayerId ? "System" : "Player" + id);
                _players[id] = p;
                return p;
            }

            // Any id gives a player, created the first time it is asked for.
            public Player GetPlayer(int playerId)
            {
                return _players.TryGetValue(playerId, out Player p) ? p : Create(playerId);
            }

            public Player GetPlayer(string playerName)
            {
                foreach (Player p in _players.Values) if (p.name == playerName) return p;
                return null;
            }

            public IList<Player> GetPlayers() { return GetPlayers(false); }
            public IList<Player> GetPlayers(bool includeSystemPlayer)
            {
                var list = new List<Player>();
                foreach (Player p in _players.Values) if (includeSystemPlayer || p.id != SystemPlayerId) list.Add(p);
                return list;
            }
            public IList<Player> Players { get { return GetPlayers(false); } }

            internal Player[] All()
            {
                var a = new Player[_players.Count];
                _players.Values.CopyTo(a, 0);
                return a;
            }
        }

        public sealed class ControllerHelper
        {
            internal readonly List<Joystick> _joysticks = new List<Joystick>();
            internal readonly List<CustomController> _custom = new List<CustomController>();
            private readonly List<Action<Controller>> _changed = new List<Action<Controller>>();
            private int _nextJoystickId, _nextCustomId;
            internal Controller lastActive;

            public Keyboard Keyboard { get; private set; }
            public Mouse Mouse { get; private set; }

            internal ControllerHelper()
            {
                Keyboard = new Keyboard();
                Mouse = new Mouse();
            }

            public IList<Joystick> Joysticks { get { return _joysticks.ToArray(); } }
            public int joystickCount { get { return _joysticks.Count; } }
            public IList<CustomController> CustomControllers { get { return _custom.ToArray(); } }
            public int customControllerCount { get { return _custom.Count; } }
            public IEnumerable<Controller> Controllers { get { return All(); } }
            public int controllerCount { get { return 2 + _joysticks.Count + _custom.Count; } }

            internal List<Controller> All()
            {
                var list = new List<Controller> { Keyboard, Mouse };
                list.AddRange(_joysticks);
                list.AddRange(_custom);
                return list;
            }

            public Controller GetController(ControllerType controllerType, int controllerId)
            {
                return All().Find(c => c.type == controllerType && c.id == controllerId);
            }

            // A tag no custom controller has yet gets one, assigned to player 0 (the game's Rewired data assigns them there).
            public CustomController GetFirstCustomControllerWithTag(string tag)
            {
                return _custom.Find(c => c.tag == tag) ?? AddCustomController(tag, tag, 0);
            }

            public bool GetAnyButton()
            {
                foreach (Controller c in All()) if (c.enabled && c.GetAnyButton()) return true;
                return false;
            }

            // Null until some controller has given input; the first input makes it change (and tells the delegates).
            public Controller GetLastActiveController() { return lastActive; }

            public void AddLastActiveControllerChangedDelegate(Action<Controller> callback) { if (callback != null) _changed.Add(callback); }
            public void RemoveLastActiveControllerChangedDelegate(Action<Controller> callback) { _changed.RemoveAll(d => Equals(d, callback)); }

            // Stand-in only (also what input from a controller does): makes controller the last active one and tells the delegates.
            public void SetLastActiveController(Controller controller)
            {
                if (controller == null || controller == lastActive) return;
                lastActive = controller;
                foreach (Player p in players.All()) if (p.controllers.ContainsController(controller)) p.controllers._lastActive = controller;
                foreach (Action<Controller> d in _changed.ToArray())
                {
                    try { d(controller); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }

            // Stand-in only: connects a joystick (assigned to playerId, or to no player when negative) and fires ControllerConnectedEvent.
            public Joystick AddJoystick(string name, int playerId = 0, bool supportsVibration = true, int vibrationMotorCount = 2)
            {
                var j = new Joystick(_nextJoystickId++, name, supportsVibration, vibrationMotorCount);
                _joysticks.Add(j);
                if (playerId >= 0) players.GetPlayer(playerId).controllers.AddController(j, false);
                ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(j.name, j.id, ControllerType.Joystick));
                return j;
            }

            // Stand-in only: a custom controller (as the game's Rewired data declares them), assigned to playerId unless negative.
            public CustomController AddCustomController(string name, string tag, int playerId = 0)
            {
                var c = new CustomController(_nextCustomId++, name, tag);
                _custom.Add(c);
                if (playerId >= 0) players.GetPlayer(playerId).controllers.AddController(c, false);
                return c;
            }
        }

        public sealed class TouchInputHelper
        {
            private int? _touchCount;

            public bool simulateMouseWithTouches { get; set; } = true;

            // Unity's touches (the UnityEngine.Input stand-in's touchCount), unless a test sets the count here.
            public int touchCount
            {
                get { return _touchCount ?? (UnityInputBridge.Get("touchCount") is int n ? n : 0); }
                set { _touchCount = value; }
            }
        }
    }
}

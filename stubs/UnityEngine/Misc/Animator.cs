// Stand-in for UnityEngine.Animator: parameters, a plain state machine of states declared by scene builders, animation events, StateMachineBehaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; } = "";
        public int nameHash { get { return _hash != 0 || string.IsNullOrEmpty(name) ? _hash : Animator.StringToHash(name); } }
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
        internal int _hash;

        public override bool Equals(object o) { return o is AnimatorControllerParameter p && p.nameHash == nameHash && p.type == type; }
        public override int GetHashCode() { return nameHash; }
    }

    public struct AnimatorStateInfo
    {
        private string _name, _tag;
        private int _fullPathHash, _shortNameHash;
        private float _normalizedTime, _length, _speed;
        private bool _loop;

        internal AnimatorStateInfo(Animator.State s, float time, float speed)
        {
            _name = s.name; _tag = s.tag ?? "";
            _shortNameHash = Animator.StringToHash(s.name);
            _fullPathHash = Animator.StringToHash(Animator.BaseLayer + "." + s.name);
            _length = s.EffectiveLength;
            _normalizedTime = time / _length;
            _speed = speed; _loop = s.loop;
        }

        public bool IsName(string name)
        {
            if (_name == null || name == null) return false;
            int h = Animator.StringToHash(name);
            return h == _shortNameHash || h == _fullPathHash;
        }
        public int fullPathHash { get { return _fullPathHash; } }
        [Obsolete("Use AnimatorStateInfo.fullPathHash instead.")] public int nameHash { get { return _fullPathHash; } }
        public float normalizedTime { get { return _normalizedTime; } }
        public float length { get { return _length; } }
        public float speed { get { return _speed; } }
        public bool loop { get { return _loop; } }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public sealed class Animator : Behaviour
    {
        internal const string BaseLayer = "Base Layer";

        // Stand-in only: a state of the single base layer, declared by a scene builder.
        [Serializable]
        public class State
        {
            [Serializable]
            internal class Event { public float time; public string function; public object argument; }

            public string name;
            public float length;
            public bool loop;
            public string tag;
            // Stand-in only: the state entered when this non-looping state ends (null: stay in it).
            public string next;
            internal List<Event> _events = new List<Event>();
            internal List<StateMachineBehaviour> _behaviours = new List<StateMachineBehaviour>();

            internal float EffectiveLength { get { return length > 0f ? length : 1f; } }
            public IList<StateMachineBehaviour> behaviours { get { return _behaviours.AsReadOnly(); } }

            public State AddEvent(float time, string functionName, object argument = null)
            {
                _events.Add(new Event { time = time, function = functionName, argument = argument });
                _events.Sort((a, b) => a.time.CompareTo(b.time));
                return this;
            }
            public State AddBehaviour(StateMachineBehaviour behaviour) { _behaviours.Add(behaviour); return this; }
            // Stand-in only: the state is also entered when the int parameter is set to value (a transition on "param == value").
            public State EnterWhen(string intParameter, int value) { enterWhenInt = intParameter; enterWhenValue = value; return this; }
            public string enterWhenInt;
            public int enterWhenValue;
            // Stand-in only: the state is also entered when the bool parameter turns to value (a transition on "param == value").
            public State EnterWhen(string boolParameter, bool value) { enterWhenBool = boolParameter; enterWhenBoolValue = value; return this; }
            public string enterWhenBool;
            public bool enterWhenBoolValue;
            public T AddBehaviour<T>() where T : StateMachineBehaviour
            {
                T b = ScriptableObject.CreateInstance<T>();
                b.name = typeof(T).Name;
                _behaviours.Add(b);
                return b;
            }
        }

        [Serializable]
        internal class Param { public string name; public int hash; public AnimatorControllerParameterType type; public float f, df; public int i, di; public bool b, db; }
        private struct Request { public int hash; public int kind; }
        private const int TriggerKind = 0, BoolOnKind = 1, BoolOffKind = 2, IntKind = 3;

        private static readonly List<Animator> _all = new List<Animator>();

        private List<State> _states = new List<State>();
        private List<Param> _params = new List<Param>();
        private string _defaultState;
        private int _ownerId;
        private float _speed = 1f;
        private AnimatorUpdateMode _updateMode;

        private bool _initialized;
        private int _current = -1;
        private float _time, _firedUpTo;
        private int _playRequest = -1;
        private float _playTime;
        private readonly List<Request> _requests = new List<Request>();

        static Animator()
        {
            PlayerLoop.update += () => TickAll(false);
            PlayerLoop.fixedStep += () => TickAll(true);
            PlayerLoop.reset += () => _all.Clear();
        }

        public Animator() { _all.Add(this); }

        #region hashing
        private static readonly uint[] _crc = BuildCrc();
        private static uint[] BuildCrc()
        {
            var t = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                t[n] = c;
            }
            return t;
        }

        public static int StringToHash(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            uint c = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name)) c = _crc[(c ^ b) & 0xFF] ^ (c >> 8);
            return (int)(c ^ 0xFFFFFFFFu);
        }
        #endregion

        #region builder API
        // Stand-in only: declares (or returns) a state of the base layer; the first one declared is the default state.
        public State DeclareState(string name, float length = 0f, bool loop = false)
        {
            EnsureOwned();
            State s = _states.FirstOrDefault(x => x.name == name);
            if (s == null) { s = new State { name = name }; _states.Add(s); }
            s.length = length; s.loop = loop;
            return s;
        }

        // Stand-in only: declares a parameter with its default value (parameters set by the scripts are declared when first set).
        public void DeclareParameter(string name, AnimatorControllerParameterType type, object defaultValue = null)
        {
            EnsureOwned();
            Param p = FindParam(StringToHash(name)) ?? AddParam(name, StringToHash(name), type);
            p.name = name; p.type = type;
            if (defaultValue != null)
            {
                if (type == AnimatorControllerParameterType.Float) p.df = p.f = Convert.ToSingle(defaultValue);
                else if (type == AnimatorControllerParameterType.Int) p.di = p.i = Convert.ToInt32(defaultValue);
                else p.db = p.b = Convert.ToBoolean(defaultValue);
            }
        }

        // Stand-in only: the state entered when the animator starts (default: the first declared).
        public void SetDefaultState(string name) { EnsureOwned(); _defaultState = name; }

        public IList<State> states { get { return _states.AsReadOnly(); } }
        #endregion

        #region properties
        public bool isInitialized { get { return _initialized; } }
        public float speed { get { return _speed; } set { _speed = value; } }
        public AnimatorUpdateMode updateMode { get { return _updateMode; } set { _updateMode = value; } }
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        /// <summary>
        /// Always 1 here, as only a single base layer exists; Unity's layerCount gives the number
        /// of layers in the assigned controller.
        /// </summary>
        public int layerCount { get { return 1; } }
        public AnimatorControllerParameter[] parameters
        {
            get
            {
                return _params.Select(p => new AnimatorControllerParameter
                {
                    name = p.name ?? "", _hash = p.hash, type = p.type, defaultFloat = p.df, defaultInt = p.di, defaultBool = p.db
                }).ToArray();
            }
        }
        #endregion

        #region parameters
        private Param FindParam(int hash)
        {
            foreach (Param p in _params) if (p.hash == hash) return p;
            return null;
        }

        private Param AddParam(string name, int hash, AnimatorControllerParameterType type)
        {
            var p = new Param { name = name, hash = hash, type = type };
            _params.Add(p);
            return p;
        }

        /// <summary>
        /// Setting a parameter that was never declared adds it here with the setter's type, and one
        /// found under another type is written anyway; Unity instead logs a warning that the
        /// parameter does not exist or that its type does not match, and changes nothing. The
        /// getters here likewise return 0 or false without a warning.
        /// </summary>
        private Param Get(string name, int hash, AnimatorControllerParameterType type)
        {
            EnsureOwned();
            Param p = FindParam(hash);
            if (p == null) p = AddParam(name, hash, type);
            else if (p.name == null && name != null) p.name = name;
            return p;
        }

        public void SetFloat(string name, float value) { Get(name, StringToHash(name), AnimatorControllerParameterType.Float).f = value; }
        public void SetFloat(int id, float value) { Get(null, id, AnimatorControllerParameterType.Float).f = value; }
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(StringToHash(name), value, dampTime, deltaTime); }
        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            Param p = Get(null, id, AnimatorControllerParameterType.Float);
            p.f = dampTime <= 0f ? value : Mathf.Lerp(p.f, value, Mathf.Clamp01(deltaTime / dampTime));
        }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { Param p = FindParam(id); return p == null ? 0f : p.f; }

        public void SetInteger(string name, int value) { SetInteger(name, StringToHash(name), value); }
        public void SetInteger(int id, int value) { SetInteger(null, id, value); }
        private void SetInteger(string name, int id, int value)
        {
            Param p = Get(name, id, AnimatorControllerParameterType.Int);
            if (p.i == value) return;
            p.i = value;
            foreach (State s in _states)
                if (s.enterWhenInt != null && StringToHash(s.enterWhenInt) == id && s.enterWhenValue == value)
                    _requests.Add(new Request { hash = StringToHash(s.name), kind = IntKind });
        }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { Param p = FindParam(id); return p == null ? 0 : p.i; }

        public void SetBool(string name, bool value) { SetBool(name, StringToHash(name), value); }
        public void SetBool(int id, bool value) { SetBool(null, id, value); }
        private void SetBool(string name, int id, bool value)
        {
            Param p = Get(name, id, AnimatorControllerParameterType.Bool);
            if (p.b == value) return;
            p.b = value;
            State to = _states.FirstOrDefault(s => s.enterWhenBool != null && StringToHash(s.enterWhenBool) == id && s.enterWhenBoolValue == value);
            _requests.Add(to != null ? new Request { hash = StringToHash(to.name), kind = IntKind } : new Request { hash = id, kind = value ? BoolOnKind : BoolOffKind });
        }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { Param p = FindParam(id); return p != null && p.b; }

        public void SetTrigger(string name) { SetTrigger(name, StringToHash(name)); }
        public void SetTrigger(int id) { SetTrigger(null, id); }
        private void SetTrigger(string name, int id)
        {
            Get(name, id, AnimatorControllerParameterType.Trigger).b = true;
            if (!_requests.Any(r => r.hash == id && r.kind == TriggerKind)) _requests.Add(new Request { hash = id, kind = TriggerKind });
        }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id)
        {
            Param p = FindParam(id);
            if (p != null) p.b = false;
            _requests.RemoveAll(r => r.hash == id && r.kind == TriggerKind);
        }
        #endregion

        #region states
        private int StateIndex(int hash)
        {
            for (int i = 0; i < _states.Count; i++)
            {
                string n = _states[i].name;
                if (StringToHash(n) == hash || StringToHash(BaseLayer + "." + n) == hash) return i;
            }
            return -1;
        }

        public bool HasState(int layerIndex, int stateID) { return layerIndex == 0 && StateIndex(stateID) >= 0; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            EnsureOwned();
            if (layerIndex != 0 || _current < 0 || _current >= _states.Count) return new AnimatorStateInfo();
            return new AnimatorStateInfo(_states[_current], _time, _speed);
        }

        public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            EnsureOwned();
            int i = StateIndex(stateNameHash);
            if (i < 0) { Debug.LogWarning("Animator.GotoState: State could not be found"); return; }
            _playRequest = i;
            _playTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        /// <summary>
        /// Every CrossFade and CrossFadeInFixedTime overload ignores the transition duration and
        /// switches like Play at the next update, with no blend between the two states; Unity
        /// blends them over that duration.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) { Play(StringToHash(stateName), layer, float.NegativeInfinity); }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) { Play(StringToHash(stateName), layer, normalizedTimeOffset); }
        public void CrossFade(int stateHashName, float normalizedTransitionDuration) { Play(stateHashName, -1, float.NegativeInfinity); }
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer) { Play(stateHashName, layer, float.NegativeInfinity); }
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) { Play(stateHashName, layer, normalizedTimeOffset); }
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) { Play(StringToHash(stateName)); }
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration) { Play(stateHashName); }

        public T GetBehaviour<T>() where T : StateMachineBehaviour { return GetBehaviours<T>().FirstOrDefault(); }
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            EnsureOwned();
            return _states.SelectMany(s => s._behaviours).OfType<T>().Distinct().ToArray();
        }

        /// <summary>
        /// Only resets parameters to their defaults, drops pending requests and clears the current
        /// state, so the default state is entered again on the next update; Unity's Rebind also
        /// rebinds the animated properties and mesh data.
        /// </summary>
        public void Rebind() { ResetRuntime(); }
        // Animator.Update(float) is left out: the player loop would take it for the Update message.
        #endregion

        #region runtime
        private void Awake() { EnsureOwned(); }

        private void OnEnable() { EnsureOwned(); _initialized = true; }

        private void OnDisable()
        {
            if (_gameObject != null && _gameObject.activeInHierarchy && !_destroyed) return;
            if (!keepAnimatorControllerStateOnDisable) ResetRuntime();
            _initialized = false;
        }

        private void ResetRuntime()
        {
            foreach (Param p in _params) { p.f = p.df; p.i = p.di; p.b = p.db; }
            _current = -1; _time = 0f; _playRequest = -1;
            _requests.Clear();
        }

        // A clone (Instantiate) has the original's fields: it gets its own behaviours and starts afresh, like a new Animator.
        private void EnsureOwned()
        {
            int id = GetInstanceID();
            if (_ownerId == id) return;
            bool clone = _ownerId != 0;
            _ownerId = id;
            if (!clone) return;
            var copies = new Dictionary<StateMachineBehaviour, StateMachineBehaviour>();
            foreach (State s in _states)
                for (int i = 0; i < s._behaviours.Count; i++)
                {
                    StateMachineBehaviour b = s._behaviours[i];
                    if (!Alive(b)) continue;
                    if (!copies.TryGetValue(b, out StateMachineBehaviour c))
                    {
                        c = Instantiate(b);
                        c.name = b.name;
                        copies[b] = c;
                    }
                    s._behaviours[i] = c;
                }
            ResetRuntime();
            _initialized = false;
        }

        private static void TickAll(bool fixedStep)
        {
            foreach (Animator a in _all.ToArray())
            {
                if (a._destroyed) { _all.Remove(a); continue; }
                if (!a._initialized || !a.isActiveAndEnabled || (a._updateMode == AnimatorUpdateMode.AnimatePhysics) != fixedStep) continue;
                a.Tick(a._updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }

        private void Tick(float deltaTime)
        {
            EnsureOwned();
            if (_playRequest >= 0)
            {
                int i = _playRequest;
                _playRequest = -1;
                Enter(i, _playTime * _states[i].EffectiveLength);
            }
            else if (_current < 0 && _states.Count > 0)
            {
                int d = _defaultState == null ? 0 : _states.FindIndex(s => s.name == _defaultState);
                Enter(d < 0 ? 0 : d, 0f);
            }
            ProcessRequest();
            Advance(deltaTime * _speed);
        }

        // One transition per update, like a layer of Unity's state machine; triggers wait until a state of their name consumes them.
        private void ProcessRequest()
        {
            while (_requests.Count > 0)
            {
                Request r = _requests[0];
                _requests.RemoveAt(0);
                if (r.kind == IntKind)
                {
                    int state = StateIndex(r.hash);
                    if (state < 0 || state == _current) continue;
                    Enter(state, 0f);
                    return;
                }
                Param p = FindParam(r.hash);
                int target = StateIndex(r.hash);
                if (target < 0 || p == null) continue;
                if (r.kind == TriggerKind)
                {
                    if (!p.b) continue;
                    p.b = false;
                }
                else if (r.kind == BoolOnKind)
                {
                    if (!p.b || target == _current) continue;
                }
                else
                {
                    if (p.b || !LeadsTo(target, _current)) continue;
                    int d = _defaultState == null ? 0 : _states.FindIndex(s => s.name == _defaultState);
                    target = d < 0 ? 0 : d;
                    if (target == _current) continue;
                }
                Enter(target, 0f);
                return;
            }
        }

        // Whether the state at index is current or reached from it through the states' next (a bool's state and the states
        // it plays into leave together when the bool turns off, like transitions on "bool == false" from each of them).
        private bool LeadsTo(int index, int current)
        {
            for (int i = 0; i < _states.Count && index >= 0; i++)
            {
                if (index == current) return true;
                string next = _states[index].next;
                index = next == null ? -1 : _states.FindIndex(x => x.name == next);
            }
            return false;
        }

        private void Enter(int index, float time)
        {
            if (_current >= 0 && _current < _states.Count)
            {
                State old = _states[_current];
                var info = new AnimatorStateInfo(old, _time, _speed);
                foreach (StateMachineBehaviour b in old._behaviours.ToArray()) if (Alive(b)) CallBehaviour(() => b.OnStateExit(this, info, 0));
            }
            _current = index;
            _time = time;
            _firedUpTo = time - 1e-5f;
            State s = _states[index];
            var enterInfo = new AnimatorStateInfo(s, _time, _speed);
            foreach (StateMachineBehaviour b in s._behaviours.ToArray()) if (Alive(b)) CallBehaviour(() => b.OnStateEnter(this, enterInfo, 0));
        }

        private static void CallBehaviour(Action call)
        {
            try { call(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        private void Advance(float dt)
        {
            if (_current < 0 || _current >= _states.Count) return;
            int entered = _current;
            State s = _states[_current];
            _time += dt;
            FireEvents(s, _firedUpTo, _time);
            if (_current != entered || !isActiveAndEnabled) return;
            _firedUpTo = s.loop ? _time : Mathf.Min(_time, s.EffectiveLength);
            var info = new AnimatorStateInfo(s, _time, _speed);
            foreach (StateMachineBehaviour b in s._behaviours.ToArray()) if (Alive(b)) CallBehaviour(() => b.OnStateUpdate(this, info, 0));
            if (_current == entered && !s.loop && s.next != null && _time >= s.EffectiveLength)
            {
                int n = _states.FindIndex(x => x.name == s.next);
                if (n >= 0) Enter(n, 0f);
            }
        }

        private void FireEvents(State s, float from, float to)
        {
            if (s._events.Count == 0 || to <= from) return;
            float len = s.EffectiveLength;
            var due = new List<KeyValuePair<float, State.Event>>();
            foreach (State.Event e in s._events)
            {
                if (!s.loop)
                {
                    if (e.time > from && e.time <= Mathf.Min(to, len)) due.Add(new KeyValuePair<float, State.Event>(e.time, e));
                    continue;
                }
                for (float t = e.time + Mathf.Floor((from - e.time) / len + 1f) * len; t <= to; t += len)
                    if (t > from) due.Add(new KeyValuePair<float, State.Event>(t, e));
            }
            int entered = _current;
            foreach (var kv in due.OrderBy(x => x.Key))
            {
                if (_current != entered || _destroyed || !_gameObject.activeInHierarchy) return;
                SendEvent(kv.Value);
            }
        }

        private void SendEvent(State.Event e)
        {
            bool any = false;
            foreach (Component c in _gameObject._components.ToArray())
            {
                if (c._destroyed || !(c is MonoBehaviour)) continue;
                MethodInfo m = Messages.Find(c.GetType(), e.function);
                if (m == null) continue;
                any = true;
                ParameterInfo[] ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null : new[] { ConvertArg(e.argument, ps[0].ParameterType) };
                object result = Messages.Invoke(c, m, args);
                if (result is IEnumerator routine) ((MonoBehaviour)c).StartCoroutine(routine);
            }
            if (!any) Debug.LogError("AnimationEvent '" + e.function + "' on animation '" + _states[_current].name + "' has no receiver! Are you missing a component?");
        }

        private static object ConvertArg(object arg, Type type)
        {
            if (arg == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(arg)) return arg;
            if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt32(arg));
            try { return Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture); }
            catch (Exception) { return type.IsValueType ? Activator.CreateInstance(type) : null; }
        }
        #endregion
    }
}

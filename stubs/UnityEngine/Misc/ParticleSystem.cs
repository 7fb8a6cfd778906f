// Stand-in for UnityEngine.ParticleSystem: module values, play/stop/pause states and a particle count simulated with the player loop (no rendering).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Emulates a particle system without rendering, keeping each particle only as its remaining
    /// lifetime in seconds. Each new instance registers in a static list, and the player loop's
    /// update calls TickAll, which ages the particles, emits by rateOverTime and ends or loops the
    /// cycle; reset empties that list. MainModule and ShapeModule are views that read and write the
    /// owning system's fields. Emission covers only rate over time, evaluated once per frame with
    /// one random lerp factor, so there are no bursts or per-particle motion.
    /// </summary>
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemShapeType
    {
        Sphere = 0, SphereShell = 1, Hemisphere = 2, HemisphereShell = 3, Cone = 4, Box = 5, Mesh = 6, ConeShell = 7, ConeVolume = 8,
        ConeVolumeShell = 9, Circle = 10, CircleEdge = 11, SingleSidedEdge = 12, MeshRenderer = 13, SkinnedMeshRenderer = 14,
        BoxShell = 15, BoxEdge = 16, Donut = 17, Rectangle = 18
    }

    // A component in Unity; a Behaviour here so that activation (play on awake) and deactivation (stop and clear) reach it.
    public sealed class ParticleSystem : Behaviour
    {
        public struct MinMaxCurve
        {
            private ParticleSystemCurveMode m_Mode;
            private float m_CurveMultiplier, m_ConstantMin, m_ConstantMax;
            private AnimationCurve m_CurveMin, m_CurveMax;

            public MinMaxCurve(float constant) : this() { m_Mode = ParticleSystemCurveMode.Constant; m_ConstantMax = constant; m_CurveMultiplier = 1f; }
            public MinMaxCurve(float min, float max) : this() { m_Mode = ParticleSystemCurveMode.TwoConstants; m_ConstantMin = min; m_ConstantMax = max; m_CurveMultiplier = 1f; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { m_Mode = ParticleSystemCurveMode.Curve; m_CurveMultiplier = multiplier; m_CurveMax = curve; }
            public MinMaxCurve(float multiplier, AnimationCurve min, AnimationCurve max) : this()
            { m_Mode = ParticleSystemCurveMode.TwoCurves; m_CurveMultiplier = multiplier; m_CurveMin = min; m_CurveMax = max; }

            public ParticleSystemCurveMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public float constant { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float curveMultiplier { get { return m_CurveMultiplier; } set { m_CurveMultiplier = value; } }
            public AnimationCurve curve { get { return m_CurveMax; } set { m_CurveMax = value; } }
            public AnimationCurve curveMax { get { return m_CurveMax; } set { m_CurveMax = value; } }

            public float Evaluate(float time) { return Evaluate(time, 1f); }
            public float Evaluate(float time, float lerpFactor)
            {
                switch (m_Mode)
                {
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(m_ConstantMin, m_ConstantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve: return m_CurveMax == null ? 0f : m_CurveMax.Evaluate(time) * m_CurveMultiplier;
                    case ParticleSystemCurveMode.TwoCurves:
                        float a = m_CurveMin == null ? 0f : m_CurveMin.Evaluate(time), b = m_CurveMax == null ? 0f : m_CurveMax.Evaluate(time);
                        return Mathf.Lerp(a, b, lerpFactor) * m_CurveMultiplier;
                    default: return m_ConstantMax;
                }
            }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MainModule
        {
            private readonly ParticleSystem s;
            internal MainModule(ParticleSystem system) { s = system; }
            /// <summary>
            /// Unity reports an error when duration is set while the system is playing; this setter
            /// accepts the value at any time.
            /// </summary>
            public float duration { get { return s._duration; } set { s._duration = Mathf.Max(0.05f, value); } }
            public bool loop { get { return s._loop; } set { s._loop = value; } }
            public MinMaxCurve startLifetime { get { return s._startLifetime; } set { s._startLifetime = value; } }
            public bool playOnAwake { get { return s._playOnAwake; } set { s._playOnAwake = value; } }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem s;
            internal ShapeModule(ParticleSystem system) { s = system; }
            public bool enabled { get { return s._shapeEnabled; } set { s._shapeEnabled = value; } }
            public ParticleSystemShapeType shapeType { get { return s._shapeType; } set { s._shapeType = value; } }
            public float radius { get { return s._radius; } set { s._radius = value; } }
            public float arc { get { return s._arc; } set { s._arc = value; } }
            public float angle { get { return s._angle; } set { s._angle = value; } }
            public float length { get { return s._length; } set { s._length = value; } }
            public Vector3 position { get { return s._shapePosition; } set { s._shapePosition = value; } }
            public Vector3 rotation { get { return s._shapeRotation; } set { s._shapeRotation = value; } }
            public Vector3 scale { get { return s._shapeScale; } set { s._shapeScale = value; } }
        }

        private enum State { Stopped, Playing, Paused }
        private static readonly List<ParticleSystem> _all = new List<ParticleSystem>();

        private float _duration = 5f;
        private bool _loop = true, _playOnAwake = true;
        private MinMaxCurve _startDelay = 0f, _startLifetime = 5f;
        private int _maxParticles = 1000;
        private MinMaxCurve _rateOverTime = 10f;
        private bool _shapeEnabled = true;
        private ParticleSystemShapeType _shapeType = ParticleSystemShapeType.Cone;
        private float _radius = 1f, _arc = 360f, _angle = 25f, _length = 5f;
        private Vector3 _shapePosition, _shapeRotation, _shapeScale = Vector3.one;
        /// <summary>
        /// Only stored: Seed never reads it and always seeds from Environment.TickCount and the
        /// instance ID, whereas Unity replays the same emission from randomSeed when automatic
        /// seeding is off.
        /// </summary>
        private uint _randomSeed;

        private int _ownerId;
        private State _state;
        private bool _emitting;
        private float _time, _delay, _emitDebt;
        private List<float> _lives = new List<float>();
        private System.Random _rng;

        static ParticleSystem()
        {
            PlayerLoop.update += TickAll;
            PlayerLoop.reset += () => _all.Clear();
        }

        public ParticleSystem() { _all.Add(this); }

        public MainModule main { get { return new MainModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }

        public bool isPlaying { get { return _state == State.Playing; } }
        public bool isPaused { get { return _state == State.Paused; } }
        public bool isEmitting { get { return _state == State.Playing && _emitting; } }
        public float time { get { return _time; } set { _time = Mathf.Max(0f, value); } }
        public uint randomSeed { get { return _randomSeed; } set { _randomSeed = value; } }

        private IEnumerable<ParticleSystem> Targets(bool withChildren)
        {
            if (!withChildren) return new[] { this };
            return GetComponentsInChildren<ParticleSystem>(true);
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (ParticleSystem p in Targets(withChildren)) p.PlaySelf(); }
        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { foreach (ParticleSystem p in Targets(withChildren)) p.StopSelf(stopBehavior); }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (ParticleSystem p in Targets(withChildren)) if (p._state == State.Playing) p._state = State.Paused; }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { foreach (ParticleSystem p in Targets(withChildren)) p._lives.Clear(); }
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem p in Targets(withChildren)) if (p._lives.Count > 0 || p.isEmitting) return true;
            return false;
        }
        public void Emit(int count)
        {
            if (_rng == null) Seed();
            for (int i = 0; i < count && _lives.Count < _maxParticles; i++)
                _lives.Add(_startLifetime.Evaluate(_duration > 0f ? Mathf.Clamp01(_time / _duration) : 0f, (float)_rng.NextDouble()));
        }

        private void Seed() { _rng = new System.Random(Environment.TickCount ^ GetInstanceID()); }

        private void PlaySelf()
        {
            if (_state == State.Paused) { _state = State.Playing; return; }
            if (_state == State.Playing && _emitting) return;
            if (!isActiveAndEnabled) return;
            Seed();
            _state = State.Playing;
            _emitting = true;
            _time = 0f; _emitDebt = 0f;
            _delay = Mathf.Max(0f, _startDelay.Evaluate(0f, (float)_rng.NextDouble()));
        }

        private void StopSelf(ParticleSystemStopBehavior behavior)
        {
            _emitting = false;
            if (behavior == ParticleSystemStopBehavior.StopEmittingAndClear) _lives.Clear();
            if (_lives.Count == 0) { _state = State.Stopped; _time = 0f; }
            else if (_state == State.Paused) _state = State.Playing;
        }

        // A clone (Instantiate) copies the original's fields: it starts stopped and empty, like a new system.
        private void Awake()
        {
            if (_ownerId == GetInstanceID()) return;
            _ownerId = GetInstanceID();
            _lives = new List<float>(); _rng = null; _state = State.Stopped; _emitting = false; _time = 0f;
        }

        private void OnEnable() { if (_playOnAwake) PlaySelf(); }
        private void OnDisable() { _lives.Clear(); _emitting = false; _state = State.Stopped; _time = 0f; }

        private static void TickAll()
        {
            foreach (ParticleSystem p in _all.ToArray())
            {
                if (p._destroyed) { _all.Remove(p); continue; }
                if (p.isActiveAndEnabled && p._state != State.Paused) p.Tick(Time.deltaTime);
            }
        }

        /// <summary>
        /// Each tick takes one rateOverTime sample for the whole frame and carries the fractional
        /// count in _emitDebt. At 10 per second and 0.25 s frames, 2.5 is added each frame, which
        /// emits 2, then 3, and so on.
        /// </summary>
        private void Tick(float dt)
        {
            for (int i = _lives.Count - 1; i >= 0; i--)
                if ((_lives[i] -= dt) <= 0f) _lives.RemoveAt(i);
            if (_state != State.Playing) return;
            float before = _time;
            _time += dt;
            if (_emitting)
            {
                float from = Mathf.Max(0f, before - _delay), to = _time - _delay;
                if (to > 0f)
                {
                    if (!_loop) to = Mathf.Min(to, _duration);
                    if (to > from)
                    {
                        _emitDebt += _rateOverTime.Evaluate(Mathf.Clamp01(to / _duration), (float)_rng.NextDouble()) * (to - from);
                        int n = (int)_emitDebt;
                        _emitDebt -= n;
                        Emit(n);
                    }
                    if (_time - _delay >= _duration)
                    {
                        if (_loop) _time -= _duration;
                        else _emitting = false;
                    }
                }
            }
            if (!_emitting && _lives.Count == 0) { _state = State.Stopped; _time = 0f; }
        }
    }
}

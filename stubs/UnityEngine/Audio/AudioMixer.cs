// Stand-in for UnityEngine.Audio's AudioMixer, AudioMixerGroup and AudioMixerSnapshot: exposed parameters, groups and timed snapshot transitions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    public enum AudioMixerUpdateMode { Normal = 0, UnscaledTime = 1 }

    public class AudioMixerGroup : Object
    {
        internal AudioMixer _mixer;
        internal AudioMixerGroup _parent;

        private AudioMixerGroup() { name = ""; }
        internal AudioMixerGroup(AudioMixer mixer, string name, AudioMixerGroup parent) { _mixer = mixer; this.name = name; _parent = parent; }

        public AudioMixer audioMixer { get { return _mixer; } }
        internal string Path { get { return _parent == null ? name : _parent.Path + "/" + name; } }
    }

    public class AudioMixerSnapshot : Object
    {
        internal AudioMixer _mixer;
        internal Dictionary<string, float> _values = new Dictionary<string, float>();

        private AudioMixerSnapshot() { name = ""; }
        internal AudioMixerSnapshot(AudioMixer mixer, string name) { _mixer = mixer; this.name = name; }

        public AudioMixer audioMixer { get { return _mixer; } }

        // Blends the mixer's parameters to this snapshot's values over timeToReach seconds; then it is the mixer's current snapshot.
        public void TransitionTo(float timeToReach) { _mixer.TransitionToSnapshots(new[] { this }, new[] { 1f }, timeToReach); }
    }

    public class AudioMixer : Object
    {
        private static readonly List<AudioMixer> _transitioning = new List<AudioMixer>();

        private List<AudioMixerGroup> _groups = new List<AudioMixerGroup>();
        private List<AudioMixerSnapshot> _snapshots = new List<AudioMixerSnapshot>();
        private Dictionary<string, float> _defaults = new Dictionary<string, float>();
        private Dictionary<string, float> _values = new Dictionary<string, float>();
        private Dictionary<string, float> _overrides = new Dictionary<string, float>();
        private Dictionary<string, float> _from, _to;
        private float _elapsed, _duration;
        private AudioMixerSnapshot _target, _current;

        static AudioMixer()
        {
            PlayerLoop.update += TickAll;
            PlayerLoop.reset += () => _transitioning.Clear();
        }

        private AudioMixer() { name = ""; }

        // Stand-in only: a mixer asset with its Master group, for scene builders.
        public static AudioMixer Create(string name)
        {
            var m = new AudioMixer { name = name };
            m._groups.Add(new AudioMixerGroup(m, "Master", null));
            return m;
        }

        // Stand-in only: adds a group under parent (default: Master).
        public AudioMixerGroup AddGroup(string name, AudioMixerGroup parent = null)
        {
            var g = new AudioMixerGroup(this, name, parent ?? _groups.FirstOrDefault());
            _groups.Add(g);
            return g;
        }

        // Stand-in only: exposes a parameter with its default value (the value snapshots that do not name it hold).
        public void ExposeParameter(string name, float defaultValue)
        {
            _defaults[name] = defaultValue;
            if (!_values.ContainsKey(name)) _values[name] = defaultValue;
        }

        // Stand-in only: adds a snapshot holding values of exposed parameters (named ones are exposed); the first is the start snapshot.
        public AudioMixerSnapshot AddSnapshot(string name, Dictionary<string, float> values = null)
        {
            var s = new AudioMixerSnapshot(this, name);
            if (values != null)
                foreach (var kv in values)
                {
                    s._values[kv.Key] = kv.Value;
                    if (!_defaults.ContainsKey(kv.Key)) ExposeParameter(kv.Key, kv.Value);
                }
            _snapshots.Add(s);
            if (_current == null)
            {
                _current = s;
                foreach (var kv in s._values) _values[kv.Key] = kv.Value;
            }
            return s;
        }

        // Stand-in only: the snapshot the last finished transition reached (the start snapshot before any).
        public AudioMixerSnapshot currentSnapshot { get { return _current; } }
        public IList<AudioMixerSnapshot> snapshots { get { return _snapshots.AsReadOnly(); } }

        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public AudioMixerUpdateMode updateMode { get; set; }

        public AudioMixerSnapshot FindSnapshot(string name) { return _snapshots.FirstOrDefault(s => s.name == name); }
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            if (string.IsNullOrEmpty(subPath)) return _groups.ToArray();
            return _groups.Where(g => g.Path.IndexOf(subPath, StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
        }

        public bool SetFloat(string name, float value)
        {
            if (name == null || !_defaults.ContainsKey(name)) return false;
            _overrides[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            value = 0f;
            if (name == null || !_defaults.ContainsKey(name)) return false;
            if (!_overrides.TryGetValue(name, out value)) value = _values[name];
            return true;
        }

        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            if (snapshots == null || weights == null || snapshots.Length != weights.Length || snapshots.Length == 0) return;
            float total = weights.Sum(w => Mathf.Max(0f, w));
            if (total <= 0f) return;
            _to = new Dictionary<string, float>();
            foreach (string p in _defaults.Keys)
            {
                float v = 0f;
                for (int i = 0; i < snapshots.Length; i++)
                    v += Mathf.Max(0f, weights[i]) / total * (snapshots[i]._values.TryGetValue(p, out float sv) ? sv : _defaults[p]);
                _to[p] = v;
            }
            int best = 0;
            for (int i = 1; i < weights.Length; i++) if (weights[i] > weights[best]) best = i;
            _target = snapshots[best];
            _from = new Dictionary<string, float>(_values);
            _elapsed = 0f;
            _duration = Mathf.Max(0f, timeToReach);
            if (_duration <= 0f) { Step(0f); return; }
            if (!_transitioning.Contains(this)) _transitioning.Add(this);
        }

        private static void TickAll()
        {
            foreach (AudioMixer m in _transitioning.ToArray())
            {
                if (m._destroyed || m._target == null) { _transitioning.Remove(m); continue; }
                m.Step(m.updateMode == AudioMixerUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }

        private void Step(float dt)
        {
            _elapsed += dt;
            float t = _duration <= 0f ? 1f : Mathf.Clamp01(_elapsed / _duration);
            foreach (var kv in _to) _values[kv.Key] = Mathf.Lerp(_from.TryGetValue(kv.Key, out float f) ? f : kv.Value, kv.Value, t);
            if (t < 1f) return;
            _current = _target;
            _target = null;
            _transitioning.Remove(this);
        }
    }
}

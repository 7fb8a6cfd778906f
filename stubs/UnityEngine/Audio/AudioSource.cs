// Stand-in for UnityEngine's AudioSource, AudioClip, AudioListener and AudioSettings: playback positions advance in real time with the player loop (no sound).
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private int _samples, _channels = 1, _frequency = 44100;

        private AudioClip() { name = ""; }

        // How scene builders make placeholder clips: a name and a length (lengthSamples / frequency seconds), no data.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (channels <= 0) throw new ArgumentException("Number of channels in created clip must be greater than 0.");
            if (lengthSamples <= 0) throw new ArgumentException("Length of created clip must be larger than 0.");
            if (frequency <= 0) throw new ArgumentException("Frequency in created clip must be greater than 0.");
            return new AudioClip { name = name ?? "", _samples = lengthSamples, _channels = channels, _frequency = frequency };
        }

        public float length { get { return (float)_samples / _frequency; } }
        public int samples { get { return _samples; } }
        public int channels { get { return _channels; } }
        public int frequency { get { return _frequency; } }
    }

    public class AudioBehaviour : Behaviour { }

    public sealed class AudioListener : AudioBehaviour
    {
        /// <summary>
        /// The stub puts pause back to false and volume back to 1 on every player loop reset. Unity
        /// keeps these static values for the whole session.
        /// </summary>
        static AudioListener() { PlayerLoop.reset += () => { pause = false; volume = 1f; }; }

        public static bool pause { get; set; }
        public static float volume { get; set; } = 1f;
    }

    public sealed class AudioSettings
    {
        /// <summary>
        /// In this stub dspTime is Time.unscaledTime, so it moves only when the player loop
        /// advances a frame. In Unity it counts the samples processed by the audio system.
        /// </summary>
        public static double dspTime { get { return Time.unscaledTime; } }
    }

    public sealed class AudioSource : AudioBehaviour
    {
        private enum State { Stopped, Scheduled, Playing }
        private static readonly List<AudioSource> _all = new List<AudioSource>();

        private AudioClip _clip;
        private float _volume = 1f, _pitch = 1f;
        private int _ownerId;
        private State _state;
        private bool _paused;
        private double _startAt;
        private float _time;
        private List<float> _oneShotsLeft = new List<float>();
        private List<AudioClip> _oneShots = new List<AudioClip>();

        static AudioSource()
        {
            PlayerLoop.update += TickAll;
            PlayerLoop.reset += () => _all.Clear();
        }

        public AudioSource() { _ownerId = GetInstanceID(); _all.Add(this); }

        public AudioClip clip
        {
            get { return _clip; }
            set
            {
                if (value == _clip) return;
                _clip = value;
                _state = State.Stopped; _paused = false; _time = 0f;
            }
        }
        public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
        public float pitch { get { return _pitch; } set { _pitch = Mathf.Clamp(value, -3f, 3f); } }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }
        public int priority { get; set; } = 128;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float spread { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool isPlaying { get { return (_state != State.Stopped && !_paused) || _oneShotsLeft.Count > 0; } }
        public float time
        {
            get { return _time; }
            set { _time = Alive(_clip) ? Mathf.Clamp(value, 0f, _clip.length) : 0f; }
        }
        public int timeSamples
        {
            get { return Alive(_clip) ? Mathf.Min((int)(_time * _clip.frequency), _clip.samples) : 0; }
            set { time = Alive(_clip) ? (float)value / _clip.frequency : 0f; }
        }

        private bool CanPlay()
        {
            if (isActiveAndEnabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        public void Play()
        {
            if (!CanPlay() || !Alive(_clip)) return;
            if (_state != State.Stopped) _time = 0f;
            _state = State.Playing;
            _paused = false;
        }
        [Obsolete("Delay in samples at 44100 Hz; use PlayDelayed.")] public void Play(ulong delay) { PlayDelayed(delay / 44100f); }
        public void PlayDelayed(float delay) { PlayScheduled(AudioSettings.dspTime + Math.Max(0f, delay)); }
        public void PlayScheduled(double time)
        {
            if (!CanPlay() || !Alive(_clip)) return;
            _state = State.Scheduled;
            _startAt = time;
            _paused = false;
            _time = 0f;
        }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!Alive(clip)) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
            if (!CanPlay()) return;
            _oneShots.Add(clip);
            _oneShotsLeft.Add(clip.length);
        }
        public void Stop()
        {
            _state = State.Stopped; _paused = false; _time = 0f;
            _oneShotsLeft.Clear();
        }
        public void Pause() { if (_state != State.Stopped) _paused = true; }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Destroy(go, clip == null ? 0f : clip.length * Mathf.Max(0.01f, Time.timeScale));
        }

        // A clone (Instantiate) copies the original's fields: it starts stopped, like a new source. A source awoken late (its object
        // was inactive) keeps what was set on it before.
        private void Awake()
        {
            if (_ownerId == GetInstanceID()) return;
            _ownerId = GetInstanceID();
            _state = State.Stopped; _paused = false; _time = 0f;
            _oneShots = new List<AudioClip>(); _oneShotsLeft = new List<float>();
        }

        private void OnEnable() { if (playOnAwake && Alive(_clip)) Play(); }
        private void OnDisable() { Stop(); }

        private static void TickAll()
        {
            float dt = Time.unscaledDeltaTime;
            foreach (AudioSource s in _all.ToArray())
            {
                if (s._destroyed) { _all.Remove(s); continue; }
                if (s.isActiveAndEnabled) s.Tick(dt);
            }
        }

        /// <summary>
        /// Only a position counter moves, by unscaled frame time times the absolute pitch. No sound
        /// is mixed, so volume, mixer group, distances and spread have no effect, unlike Unity. A
        /// negative pitch still moves the position forward, where Unity plays the clip backwards.
        /// </summary>
        private void Tick(float dt)
        {
            if (AudioListener.pause && !ignoreListenerPause) return;
            float step = dt * Mathf.Abs(_pitch);
            for (int i = _oneShotsLeft.Count - 1; i >= 0; i--)
                if ((_oneShotsLeft[i] -= step) <= 0f) _oneShotsLeft.RemoveAt(i);
            if (_paused) return;
            if (_state == State.Scheduled)
            {
                double now = AudioSettings.dspTime;
                if (now < _startAt) return;
                _state = State.Playing;
                _time = 0f;
                step = (float)(now - _startAt) * Mathf.Abs(_pitch);
            }
            if (_state != State.Playing) return;
            if (!Alive(_clip)) { Stop(); return; }
            float length = _clip.length;
            _time += step;
            if (_time < length) return;
            if (loop && length > 0f) _time %= length;
            else { _state = State.Stopped; _time = 0f; }
        }
    }
}

// Stand-in for UnityEngine.Time: a fixed 1/60 s frame, scaled and unscaled clocks, fixed steps.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameTime = 1f / 60f;
        private static float _time, _unscaledTime, _fixedTime, _fixedUnscaled, _levelLoadTime, _deltaTime, _unscaledDeltaTime;
        private static bool _inFixed;
        private static float _timeScale = 1f;

        public static float timeScale { get { return _timeScale; } set { _timeScale = Mathf.Max(0f, value); } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static float deltaTime { get { return _inFixed ? fixedDeltaTime : _deltaTime; } }
        public static float unscaledDeltaTime { get { return _inFixed ? fixedDeltaTime : _unscaledDeltaTime; } }
        public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }
        public static float time { get { return _inFixed ? _fixedTime : _time; } }
        public static float unscaledTime { get { return _unscaledTime; } }
        /// <summary>
        /// In this stub this clock advances only by the fixed 1/60 s per frame, like unscaledTime;
        /// Unity's realtimeSinceStartup reads the real elapsed time.
        /// </summary>
        public static float realtimeSinceStartup { get { return _unscaledTime; } }
        public static int frameCount { get; private set; }
        public static bool inFixedTimeStep { get { return _inFixed; } }

        internal static void Reset()
        {
            _time = _unscaledTime = _fixedTime = _fixedUnscaled = _levelLoadTime = _deltaTime = _unscaledDeltaTime = 0f;
            _inFixed = false; _timeScale = 1f; fixedDeltaTime = 0.02f; maximumDeltaTime = 1f / 3f; frameCount = 0;
        }

        internal static void BeginFrame()
        {
            frameCount++;
            _unscaledDeltaTime = FrameTime;
            _deltaTime = FrameTime * _timeScale;
            _unscaledTime += FrameTime;
            _time += _deltaTime;
        }

        internal static bool NextFixedStep()
        {
            if (fixedDeltaTime <= 0f || _fixedTime + fixedDeltaTime > _time + 1e-5f) return false;
            _fixedTime += fixedDeltaTime;
            _fixedUnscaled += fixedDeltaTime;
            _inFixed = true;
            return true;
        }

        internal static void EndFixedStep() { _inFixed = false; }
        internal static void OnSceneLoaded() { _levelLoadTime = _time; }
    }
}

// Stand-in for UnityEngine.Debug and its logger: messages go to Application.logMessageReceived and, when echoing, the console.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        void Log(LogType logType, object message);
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;
        public void Log(LogType logType, object message)
        {
            if (!logEnabled || logType > filterLogType && logType != LogType.Exception) return;
            string text = message == null ? "Null" : message.ToString();
            Application.RaiseLog(text, logType);
            if (PlayerLoop.echo) Console.WriteLine((logType == LogType.Log ? "" : "[" + logType.ToString().ToLowerInvariant() + "] ") + text);
        }
    }

    public static class Debug
    {
        private static Logger _logger = new Logger();

        [Obsolete] public static ILogger logger { get { return _logger; } }
        /// <summary>
        /// Settable in this stub, whereas Unity's Debug.isDebugBuild is read-only.
        /// </summary>
        public static bool isDebugBuild { get; set; }

        internal static void Reset() { _logger = new Logger(); isDebugBuild = false; }

        public static void Log(object message) { _logger.Log(LogType.Log, message); }
        /// <summary>
        /// The context object is dropped here. In the Unity Editor it is the object highlighted
        /// when the console message is selected.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { LogFormat(format, args); }
        public static void LogWarning(object message) { _logger.Log(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { LogWarningFormat(format, args); }
        public static void LogError(object message) { _logger.Log(LogType.Error, message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { LogErrorFormat(format, args); }
        public static void LogException(Exception exception) { LogException(exception, null); }
        public static void LogException(Exception exception, Object context)
        {
            PlayerLoop.exceptions.Add(exception);
            if (PlayerLoop.echo) Console.WriteLine("[exception] " + exception);
            if (_logger.logEnabled) Application.RaiseLog(exception.Message, LogType.Exception);
        }
        public static void Assert(bool condition) { if (!condition) _logger.Log(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) _logger.Log(LogType.Assert, message); }

        /// <summary>
        /// Every DrawLine and DrawRay overload here draws nothing, while Unity draws the line in
        /// the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
    }
}

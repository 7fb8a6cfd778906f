// Stand-in for UnityEngine.Application, SystemLanguage and RuntimePlatform.
using System;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Hugarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25,
        Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33,
        Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40,
        ChineseTraditional = 41, Unknown = 42, Hungarian = 18
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, PS4 = 25, XboxOne = 27, Switch = 32 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static string _persistentDataPath;

        /// <summary>Settable in the stand-in: the host's --data and each test choose it.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null) _persistentDataPath = Path.Combine(Path.GetTempPath(), "dandara-data");
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
            set { _persistentDataPath = value; }
        }
        /// <summary>
        /// These values are fixed in this stub: playing and focused are always true and the
        /// platform is always LinuxPlayer, whatever the host. Unity reports the real state and
        /// platform.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string version { get; set; } = "1.0";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static event LogCallback logMessageReceived;

        public static void Quit() { PlayerLoop.RequestQuit(); }

        internal static void RaiseLog(string message, LogType type) { logMessageReceived?.Invoke(message, "", type); }
        internal static void Reset()
        {
            logMessageReceived = null; targetFrameRate = -1; systemLanguage = SystemLanguage.English; version = "1.0";
        }
    }
}

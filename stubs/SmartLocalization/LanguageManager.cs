// Stand-in for SmartLocalization's LanguageManager: cultures and texts read through Resources from Localization/languages.txt and Localization/<code>.txt.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace SmartLocalization
{
    /// <summary>
    /// Keeps one LanguageManager: Instance creates it on demand unless quitting, Awake destroys any
    /// second one's GameObject, and PlayerLoop.reset clears the statics. Supported cultures are
    /// loaded lazily, once, from the languages resource, one tab-separated line each (code, English
    /// name, native name, optional rtl), skipping blank lines, '#' lines and repeated codes.
    /// ChangeLanguage matches a code ignoring case, parses that culture's resource as key=value
    /// lines with backslash escapes, swaps the database and fires OnChangeLanguage; on failure it
    /// logs an error and keeps the old language. A new instance loads defaultLanguage, else the
    /// first culture listed.
    /// </summary>
    public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

    public class LanguageManager : MonoBehaviour
    {
        public const string LanguagesFile = "Localization/languages";
        public const string LanguageFilePrefix = "Localization/";

        private static LanguageManager instance;
        private static bool dontDestroyOnLoad;
        private static bool isQuitting;

        public ChangeLanguageEventHandler OnChangeLanguage;
        public string defaultLanguage = "en";

        private List<SmartCultureInfo> _supported;
        private Dictionary<string, string> _database = new Dictionary<string, string>();
        private SmartCultureInfo _current;

        static LanguageManager()
        {
            PlayerLoop.reset += () => { instance = null; dontDestroyOnLoad = false; isQuitting = false; };
        }

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    if (isQuitting) return null;
                    LanguageManager created = new GameObject("LanguageManager").AddComponent<LanguageManager>();
                    if (instance == null) { instance = created; created.LoadDefaultLanguage(); }
                }
                return instance;
            }
        }

        public static void SetDontDestroyOnLoad()
        {
            dontDestroyOnLoad = true;
            if (instance != null) DontDestroyOnLoad(instance.gameObject);
        }

        public SmartCultureInfo CurrentlyLoadedCulture { get { return _current; } }
        public Dictionary<string, string> LanguageDatabase { get { return _database; } }

        private List<SmartCultureInfo> Supported { get { return _supported ?? (_supported = LoadSupportedLanguages()); } }

        #region messages
        private void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
            LoadDefaultLanguage();
        }

        private void OnDestroy()
        {
            if (instance != this) return;
            OnChangeLanguage = null;
            instance = null;
        }

        private void OnApplicationQuit() { isQuitting = true; }
        #endregion

        #region cultures
        public List<SmartCultureInfo> GetSupportedLanguages() { return new List<SmartCultureInfo>(Supported); }

        public bool IsCultureSupported(string languageCode) { return FindCulture(languageCode) != null; }
        public bool IsCultureSupported(SmartCultureInfo cultureInfo) { return cultureInfo != null && IsCultureSupported(cultureInfo.languageCode); }

        public SmartCultureInfo GetDeviceCultureIfSupported()
        {
            foreach (string code in CodesFor(Application.systemLanguage))
            {
                SmartCultureInfo culture = FindCulture(code);
                if (culture != null) return culture;
            }
            return null;
        }

        private SmartCultureInfo FindCulture(string languageCode)
        {
            if (string.IsNullOrEmpty(languageCode)) return null;
            return Supported.FirstOrDefault(c => string.Equals(c.languageCode, languageCode, StringComparison.OrdinalIgnoreCase));
        }

        private static string[] CodesFor(SystemLanguage language)
        {
            switch (language)
            {
                case SystemLanguage.Afrikaans: return new[] { "af" };
                case SystemLanguage.Arabic: return new[] { "ar" };
                case SystemLanguage.Basque: return new[] { "eu" };
                case SystemLanguage.Belarusian: return new[] { "be" };
                case SystemLanguage.Bulgarian: return new[] { "bg" };
                case SystemLanguage.Catalan: return new[] { "ca" };
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified: return new[] { "zh-CHS", "zh-CN", "zh-Hans", "zh" };
                case SystemLanguage.ChineseTraditional: return new[] { "zh-CHT", "zh-TW", "zh-Hant" };
                case SystemLanguage.Czech: return new[] { "cs" };
                case SystemLanguage.Danish: return new[] { "da" };
                case SystemLanguage.Dutch: return new[] { "nl" };
                case SystemLanguage.English: return new[] { "en" };
                case SystemLanguage.Estonian: return new[] { "et" };
                case SystemLanguage.Faroese: return new[] { "fo" };
                case SystemLanguage.Finnish: return new[] { "fi" };
                case SystemLanguage.French: return new[] { "fr" };
                case SystemLanguage.German: return new[] { "de" };
                case SystemLanguage.Greek: return new[] { "el" };
                case SystemLanguage.Hebrew: return new[] { "he" };
                case SystemLanguage.Hungarian: return new[] { "hu" };
                case SystemLanguage.Icelandic: return new[] { "is" };
                case SystemLanguage.Indonesian: return new[] { "id" };
                case SystemLanguage.Italian: return new[] { "it" };
                case SystemLanguage.Japanese: return new[] { "ja" };
                case SystemLanguage.Korean: return new[] { "ko" };
                case SystemLanguage.Latvian: return new[] { "lv" };
                case SystemLanguage.Lithuanian: return new[] { "lt" };
                case SystemLanguage.Norwegian: return new[] { "no", "nb" };
                case SystemLanguage.Polish: return new[] { "pl" };
                case SystemLanguage.Portuguese: return new[] { "pt" };
                case SystemLanguage.Romanian: return new[] { "ro" };
                case SystemLanguage.Russian: return new[] { "ru" };
                case SystemLanguage.SerboCroatian: return new[] { "sr", "hr" };
                case SystemLanguage.Slovak: return new[] { "sk" };
                case SystemLanguage.Slovenian: return new[] { "sl" };
                case SystemLanguage.Spanish: return new[] { "es" };
                case SystemLanguage.Swedish: return new[] { "sv" };
                case SystemLanguage.Thai: return new[] { "th" };
                case SystemLanguage.Turkish: return new[] { "tr" };
                case SystemLanguage.Ukrainian: return new[] { "uk" };
                case SystemLanguage.Vietnamese: return new[] { "vi" };
                default: return new string[0];
            }
        }
        #endregion

        #region language
        private void LoadDefaultLanguage()
        {
            if (_current != null) return;
            SmartCultureInfo start = FindCulture(defaultLanguage) ?? Supported.FirstOrDefault();
            if (start != null) ChangeLanguage(start);
        }

        public void ChangeLanguage(SmartCultureInfo cultureInfo)
        {
            if (cultureInfo == null) { Debug.LogError("LanguageManager: cannot change to a null culture"); return; }
            ChangeLanguage(cultureInfo.languageCode);
        }

        public void ChangeLanguage(string languageCode)
        {
            SmartCultureInfo culture = FindCulture(languageCode);
            if (culture == null) { Debug.LogError("LanguageManager: the language " + languageCode + " is not supported"); return; }
            string text = ReadResource(LanguageFilePrefix + culture.languageCode);
            if (text == null) { Debug.LogError("LanguageManager: no language file for " + culture.languageCode); return; }
            _database = ParseLanguage(text);
            _current = culture;
            PlayerLoop.Print("[language] loaded " + culture.languageCode);
            OnChangeLanguage?.Invoke(this);
        }

        public string GetTextValue(string key)
        {
            return key != null && _database.TryGetValue(key, out string value) ? value : null;
        }

        public bool HasKey(string key) { return key != null && _database.ContainsKey(key); }
        #endregion

        #region files
        private static List<SmartCultureInfo> LoadSupportedLanguages()
        {
            var list = new List<SmartCultureInfo>();
            string text = ReadResource(LanguagesFile);
            if (text == null) { Debug.LogError("LanguageManager: " + LanguagesFile + " not found"); return list; }
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                string[] cols = line.Split('\t');
                string code = cols[0].Trim();
                string english = cols.Length > 1 ? cols[1].Trim() : code;
                string native = cols.Length > 2 ? cols[2].Trim() : english;
                bool rtl = cols.Length > 3 && cols[3].Trim().Equals("rtl", StringComparison.OrdinalIgnoreCase);
                if (list.Any(c => c.languageCode == code)) continue;
                list.Add(new SmartCultureInfo(code, english, native, rtl));
            }
            return list;
        }

        private static Dictionary<string, string> ParseLanguage(string text)
        {
            var db = new Dictionary<string, string>();
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                int eq = line.IndexOf('=');
                if (eq <= 0 || line.TrimStart().StartsWith("#")) continue;
                db[line.Substring(0, eq).Trim()] = Unescape(line.Substring(eq + 1));
            }
            return db;
        }

        private static string Unescape(string s)
        {
            if (s.IndexOf('\\') < 0) return s;
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c != '\\' || i + 1 == s.Length) { sb.Append(c); continue; }
                char n = s[++i];
                sb.Append(n == 'n' ? '\n' : n == 't' ? '\t' : n == 'r' ? '\r' : n);
            }
            return sb.ToString();
        }

        private static string ReadResource(string path)
        {
            TextAsset asset = Resources.Load<TextAsset>(path);
            return asset == null ? null : asset.text;
        }
        #endregion
    }
}

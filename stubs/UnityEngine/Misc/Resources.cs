// Stand-in for UnityEngine.TextAsset and Resources: files under a Resources folder load as TextAssets; builders may register other assets by path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private string _text;
        private byte[] _bytes;

        public TextAsset() : this("") { }
        public TextAsset(string text) { name = ""; _text = text ?? ""; }
        internal TextAsset(string name, byte[] bytes) { this.name = name; _bytes = bytes; }

        public string text
        {
            get
            {
                if (_text != null) return _text;
                int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                return _text = Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
            }
        }
        public byte[] bytes { get { return _bytes ?? (_bytes = Encoding.UTF8.GetBytes(_text)); } }
        public override string ToString() { return text; }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        private static string _root;
        private static readonly Dictionary<string, Object> _registered = new Dictionary<string, Object>();
        private static readonly Dictionary<string, TextAsset> _loaded = new Dictionary<string, TextAsset>();

        static Resources() { PlayerLoop.reset += () => { _root = null; _registered.Clear(); _loaded.Clear(); }; }

        // Stand-in only: the Resources folder on disk. Default: the first existing of BaseDirectory/Resources and a src/Resources folder found walking up from the base directory.
        public static string root
        {
            get { return _root ?? (_root = FindRoot()); }
            set { _root = value; _loaded.Clear(); }
        }

        private static string FindRoot()
        {
            string local = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (Directory.Exists(local)) return local;
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            {
                string candidate = Path.Combine(d.FullName, "src", "Resources");
                if (Directory.Exists(candidate)) return candidate;
            }
            return null;
        }

        // Stand-in only: puts an asset (prefab, sprite, clip...) in Resources at a path without extension.
        public static void Add(string path, Object asset) { _registered[Normalize(path)] = asset; }

        private static string Normalize(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            string p = Normalize(path);
            if (_registered.TryGetValue(p, out Object o) && Object.Alive(o) && systemTypeInstance.IsInstanceOfType(o)) return o;
            // Files on disk only ever load as TextAsset here, so a request for any other type
            // finds nothing on disk; Unity imports images, audio and similar files under Resources
            // as their own asset types.
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) || root == null) return null;
            string dir = Path.Combine(root, Path.GetDirectoryName(p) ?? "");
            if (!Directory.Exists(dir)) return null;
            string file = Path.GetFileName(p);
            string[] files = Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)).ToArray();
            string found = files.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == file)
                ?? files.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), file, StringComparison.OrdinalIgnoreCase));
            return found == null ? null : FromFile(found);
        }

        private static TextAsset FromFile(string file)
        {
            string full = Path.GetFullPath(file);
            if (_loaded.TryGetValue(full, out TextAsset t) && Object.Alive(t)) return t;
            return _loaded[full] = new TextAsset(Path.GetFileNameWithoutExtension(full), File.ReadAllBytes(full));
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string p = Normalize(path);
            var list = _registered.Where(kv => (p == "" || kv.Key == p || kv.Key.StartsWith(p + "/")) && Object.Alive(kv.Value) && systemTypeInstance.IsInstanceOfType(kv.Value))
                .Select(kv => kv.Value).ToList();
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && root != null)
            {
                string dir = Path.Combine(root, p);
                if (Directory.Exists(dir))
                    list.AddRange(Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                        .OrderBy(f => f, StringComparer.Ordinal).Select(FromFile));
                else if (Load(p, typeof(TextAsset)) is TextAsset single) list.Add(single);
            }
            return list.ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        /// <summary>
        /// The request comes back already done, with progress 1 and the asset loaded at once; Unity
        /// loads in the background and completes the request on a later frame.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest { asset = Load(path, type) };
            r.progress = 1f;
            r.isDone = true;
            return r;
        }
    }
}

// Stand-in for Unity's scene management: scenes are registered by builder methods (the host's), loaded single or additive.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal Action _action;
        private bool _allow = true;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get { return _allow; } set { _allow = value; } }
        /// <summary>
        /// The priority is stored in this stub, but nothing reads it; Unity uses it to order queued
        /// asynchronous operations.
        /// </summary>
        public int priority { get; set; }
        /// <summary>
        /// This is a plain event in this stub, so a handler added after the operation has finished
        /// is never called; Unity calls such a handler at once.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void Tick()
        {
            if (isDone) return;
            // In this stub, progress climbs in fixed steps of 0.3 per tick, capped at 0.9. A load
            // goes 0.3, 0.6, 0.9 and activates on the fourth tick at the earliest, or later while
            // allowSceneActivation is false. Unity's progress follows the real loading work.
            if (progress < 0.9f) { progress = Mathf.Min(0.9f, progress + 0.3f); return; }
            if (!_allow) return;
            _action?.Invoke();
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
        }
    }

    internal static class Scenes
    {
        internal class Record { public int handle; public string name; public int buildIndex; public bool isLoaded; }

        internal const int DontDestroyHandle = -1;
        internal static readonly List<KeyValuePair<string, Action>> registered = new List<KeyValuePair<string, Action>>();
        internal static readonly List<Record> loaded = new List<Record>();
        internal static readonly Dictionary<int, Record> all = new Dictionary<int, Record>();
        internal static Record active;
        private static Record _building;
        private static int _nextHandle = 1;
        private static readonly List<Action> _pendingLoads = new List<Action>();
        private static readonly List<AsyncOperation> _ops = new List<AsyncOperation>();

        static Scenes() { Clear(); }

        internal static void Clear()
        {
            registered.Clear(); loaded.Clear(); all.Clear(); _pendingLoads.Clear(); _ops.Clear();
            _building = null;
            all[DontDestroyHandle] = new Record { handle = DontDestroyHandle, name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true };
            active = new Record { handle = _nextHandle++, name = "Untitled", buildIndex = -1, isLoaded = true };
            all[active.handle] = active;
            loaded.Add(active);
        }

        internal static int SceneForNewObject() { return (_building ?? active).handle; }

        internal static int IndexOf(string name)
        {
            int i = registered.FindIndex(kv => kv.Key == name);
            // An unknown name throws in this stub, where Unity logs this message as an error and
            // loads nothing.
            if (i < 0) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return i;
        }

        internal static void QueueLoad(int index, SceneManagement.LoadSceneMode mode)
        {
            CheckIndex(index);
            _pendingLoads.Add(() => Load(index, mode));
        }

        internal static AsyncOperation LoadAsync(int index, SceneManagement.LoadSceneMode mode)
        {
            CheckIndex(index);
            var op = new AsyncOperation();
            op._action = () => Load(index, mode);
            _ops.Add(op);
            return op;
        }

        private static void CheckIndex(int index)
        {
            if (index < 0 || index >= registered.Count)
                throw new ArgumentException("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
        }

        internal static AsyncOperation UnloadAsync(Record rec)
        {
            var op = new AsyncOperation();
            if (rec == null || !rec.isLoaded) return null;
            op._action = () => Unload(rec);
            op.progress = 0.9f;
            _ops.Add(op);
            return op;
        }

        internal static void ProcessPending()
        {
            while (_pendingLoads.Count > 0)
            {
                Action a = _pendingLoads[0];
                _pendingLoads.RemoveAt(0);
                a();
            }
        }

        internal static void TickOperations()
        {
            foreach (AsyncOperation op in _ops.ToArray())
            {
                op.Tick();
                if (op.isDone) _ops.Remove(op);
            }
        }

        private static void Load(int index, SceneManagement.LoadSceneMode mode)
        {
            string name = registered[index].Key;
            PlayerLoop.Print("[scene] loading " + name + " (" + index + ")" + (mode == SceneManagement.LoadSceneMode.Additive ? " additive" : ""));
            if (mode == SceneManagement.LoadSceneMode.Single)
            {
                foreach (Record r in loaded.ToArray()) Unload(r, false);
            }
            var rec = new Record { handle = _nextHandle++, name = name, buildIndex = index, isLoaded = true };
            all[rec.handle] = rec;
            loaded.Add(rec);
            if (mode == SceneManagement.LoadSceneMode.Single || active == null) active = rec;
            Engine.BeginDefer();
            _building = rec;
            try { registered[index].Value(); }
            finally { _building = null; Engine.EndDefer(); }
            Time.OnSceneLoaded();
            SceneManagement.SceneManager.RaiseLoaded(new SceneManagement.Scene(rec.handle), mode);
        }

        internal static void Unload(Record rec, bool announce = true)
        {
            if (!rec.isLoaded) return;
            if (announce) PlayerLoop.Print("[scene] unloading " + rec.name);
            foreach (GameObject go in Engine.objects.ToArray())
                if (!go._destroyed && go.transform.parent == null && go._scene == rec.handle && !go._isPrefab) Engine.DestroyNow(go);
            rec.isLoaded = false;
            loaded.Remove(rec);
            if (active == rec) active = loaded.FirstOrDefault();
            SceneManagement.SceneManager.RaiseUnloaded(new SceneManagement.Scene(rec.handle));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        private readonly int _handle;
        internal Scene(int handle) { _handle = handle; }
        private Scenes.Record Rec { get { Scenes.Record r; return Scenes.all.TryGetValue(_handle, out r) ? r : null; } }
        public int handle { get { return _handle; } }
        public string name { get { return Rec?.name; } }
        /// <summary>
        /// The path is made from the scene name in this stub; Unity returns the scene asset's real
        /// project path.
        /// </summary>
        public string path { get { return Rec == null ? null : "Assets/Scenes/" + Rec.name + ".unity"; } }
        public int buildIndex { get { return Rec == null ? -1 : Rec.buildIndex; } }
        public bool isLoaded { get { return Rec != null && Rec.isLoaded; } }
        public bool IsValid() { return Rec != null; }
        public static bool operator ==(Scene a, Scene b) { return a._handle == b._handle; }
        public static bool operator !=(Scene a, Scene b) { return a._handle != b._handle; }
        public override bool Equals(object o) { return o is Scene s && s._handle == _handle; }
        public override int GetHashCode() { return _handle; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        /// <summary>Stand-in only: adds a scene to the build settings; its builder creates the scene's objects.</summary>
        public static void RegisterScene(string name, Action build) { Scenes.registered.Add(new KeyValuePair<string, Action>(name, build)); }

        public static Scene GetActiveScene() { return new Scene(Scenes.active == null ? 0 : Scenes.active.handle); }
        public static Scene GetSceneByName(string name) { var r = Scenes.loaded.FirstOrDefault(x => x.name == name); return new Scene(r == null ? 0 : r.handle); }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Scenes.QueueLoad(sceneBuildIndex, mode); }
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Scenes.QueueLoad(Scenes.IndexOf(sceneName), mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Scenes.LoadAsync(sceneBuildIndex, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Scenes.LoadAsync(Scenes.IndexOf(sceneName), mode); }
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return Scenes.UnloadAsync(Scenes.loaded.FirstOrDefault(r => r.buildIndex == sceneBuildIndex)); }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return Scenes.UnloadAsync(Scenes.loaded.FirstOrDefault(r => r.name == sceneName)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { Scenes.Record r; return Scenes.UnloadAsync(Scenes.all.TryGetValue(scene.handle, out r) ? r : null); }

        internal static void RaiseLoaded(Scene s, LoadSceneMode m) { sceneLoaded?.Invoke(s, m); }
        internal static void RaiseUnloaded(Scene s) { sceneUnloaded?.Invoke(s); }
        internal static void ClearEvents() { sceneLoaded = null; sceneUnloaded = null; }
    }
}

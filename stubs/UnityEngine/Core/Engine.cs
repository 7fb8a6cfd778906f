// Stand-in for Unity's native engine core: object registry, component lifecycle, destruction, cloning, scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        [ThreadStatic] internal static GameObject constructingFor;

        private static int _deferDepth;
        private static readonly List<Component> _deferred = new List<Component>();
        private static readonly List<Object> _pendingDestroy = new List<Object>();
        private static readonly List<KeyValuePair<Object, float>> _timedDestroy = new List<KeyValuePair<Object, float>>();

        internal static void Clear()
        {
            foreach (GameObject g in objects) g._destroyed = true; foreach (Component c in components) c._destroyed = true; // a reset ends them: stale references read as null
            objects.Clear(); components.Clear(); _deferred.Clear(); _pendingDestroy.Clear(); _timedDestroy.Clear();
            _deferDepth = 0; constructingFor = null;
            Scenes.Clear();
        }

        internal static void Register(GameObject go) { objects.Add(go); }
        internal static int SceneForNewObject() { return Scenes.SceneForNewObject(); }

        internal static IEnumerable<GameObject> LiveObjects() { return objects.ToArray().Where(g => g.IsLive); }

        /// <summary>
        /// A type other than GameObject is searched only among components, so a ScriptableObject or
        /// other non-component Object is never returned here. Unity's FindObjectsOfType also
        /// returns loaded objects of such types.
        /// </summary>
        internal static IEnumerable<Object> FindObjects(Type type)
        {
            if (type == typeof(GameObject)) return LiveObjects().Cast<Object>();
            return components.ToArray().Where(c => !c._destroyed && type.IsInstanceOfType(c) && c.gameObject.IsLive).Cast<Object>();
        }

        #region components and activation
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform) && go._transform != null) return go._transform;
            if (type == typeof(RectTransform) && go._transform is RectTransform) return go._transform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && !t.IsAbstract && !t.IsInterface && go.GetComponent(t) == null) AddComponent(go, t);
            Component c = Construct(go, type);
            if (c is RectTransform && go._transform != null) { ReplaceTransform(go, (RectTransform)c); return c; }
            go._components.Add(c);
            components.Add(c);
            if (_deferDepth > 0) _deferred.Add(c); else RefreshComponent(c);
            return c;
        }

        private static Component Construct(GameObject go, Type type)
        {
            GameObject previous = constructingFor;
            constructingFor = go;
            try
            {
                var c = (Component)Activator.CreateInstance(type, true);
                InitSerializedFields(c, 0);
                return c;
            }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
            finally { constructingFor = previous; }
        }

        // Unity's serializer never leaves a serialized string, array, list or [Serializable] class (UnityEvents) null.
        internal static void InitSerializedFields(object obj, int depth)
        {
            if (depth > 7) return;
            for (Type t = obj.GetType(); t != null && t.Assembly != _stubAssembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    Type ft = f.FieldType;
                    object cur = f.GetValue(obj);
                    if (cur != null && cur.GetType().Assembly != typeof(object).Assembly && IsPlainSerializable(cur.GetType())) InitSerializedFields(cur, depth + 1); // Unity fills what an initializer made too
                    if (cur != null) continue;
                    object v = null;
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray && ft.GetArrayRank() == 1) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
                    else if (IsPlainSerializable(ft) && !ft.IsAbstract && !ft.IsGenericTypeDefinition
                             && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    {
                        v = Activator.CreateInstance(ft, true);
                        InitSerializedFields(v, depth + 1);
                    }
                    if (v != null) f.SetValue(obj, v);
                }
        }

        private static bool IsPlainSerializable(Type t)
        {
            return t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);
        }

        private static void ReplaceTransform(GameObject go, RectTransform rt)
        {
            Transform old = go._transform;
            rt.localPosition = old.localPosition; rt.localRotation = old.localRotation; rt.localScale = old.localScale;
            rt._parent = old._parent;
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rt;
            foreach (Transform c in old._children) { c._parent = rt; rt._children.Add(c); }
            go._components[go._components.IndexOf(old)] = rt;
            components.Add(rt);
            components.Remove(old);
            old._destroyed = true;
            go._transform = rt;
        }

        internal static void BeginDefer() { _deferDepth++; }
        internal static void EndDefer()
        {
            if (--_deferDepth > 0) return;
            Component[] list = _deferred.ToArray();
            _deferred.Clear();
            foreach (Component c in list) RefreshComponent(c);
        }

        internal static void RefreshComponent(Component c)
        {
            if (c._destroyed || c._gameObject == null || _deferDepth > 0) return;
            bool live = c._gameObject.IsLive;
            Behaviour b = c as Behaviour;
            if (!live)
            {
                if (b != null && b._onEnableCalled) { b._onEnableCalled = false; Messages.Call(b, "OnDisable", null); }
                return;
            }
            if (!c._awoken)
            {
                c._awoken = true;
                Messages.Call(c, "Awake", null);
                if (c._destroyed) return;
            }
            if (b == null) return;
            bool want = b._enabled && b._gameObject.IsLive;
            if (want && !b._onEnableCalled) { b._onEnableCalled = true; Messages.Call(b, "OnEnable", null); }
            else if (!want && b._onEnableCalled) { b._onEnableCalled = false; Messages.Call(b, "OnDisable", null); }
        }

        internal static void RefreshHierarchy(GameObject go)
        {
            if (_deferDepth > 0) return;
            foreach (GameObject g in go.SelfAndDescendants().ToArray())
            {
                foreach (Component c in g._components.ToArray()) RefreshComponent(c);
                if (!g.activeInHierarchy)
                    foreach (Component c in g._components) if (c is MonoBehaviour m) Coroutines.Stop(m, x => true);
            }
        }
        #endregion

        #region destruction
        internal static void Destroy(Object obj, float t)
        {
            if (!Object.Alive(obj)) return;
            if (t > 0f) _timedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            else if (!_pendingDestroy.Contains(obj)) _pendingDestroy.Add(obj);
        }

        internal static void ProcessDestroys()
        {
            foreach (var kv in _timedDestroy.ToArray())
                if (Time.time >= kv.Value) { _timedDestroy.Remove(kv); _pendingDestroy.Add(kv.Key); }
            while (_pendingDestroy.Count > 0)
            {
                Object o = _pendingDestroy[0];
                _pendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        /// <summary>
        /// An Object that is neither a GameObject nor a Component, such as a ScriptableObject, is
        /// only flagged as destroyed in this stub, without the OnDestroy message Unity sends to a
        /// destroyed ScriptableObject.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                // Like Unity, the whole hierarchy is disabled before any of it is destroyed: OnDisable still reaches children.
                foreach (GameObject g in go.SelfAndDescendants().ToArray())
                    foreach (Component c in g._components.ToArray())
                        if (c is Behaviour b && b._onEnableCalled && !c._destroyed) { b._onEnableCalled = false; Messages.Call(b, "OnDisable", null); }
                foreach (Transform child in go.transform._children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go._components.ToArray().Reverse()) DestroyComponent(c);
                if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
                go._destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component comp)
            {
                if (comp is Transform) { Debug.LogError("Can't destroy Transform component."); return; }
                DestroyComponent(comp);
            }
            else obj._destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c._destroyed) return;
            if (c is Behaviour b && b._onEnableCalled) { b._onEnableCalled = false; Messages.Call(b, "OnDisable", null); }
            if (c._awoken && !(c._gameObject._isPrefab)) Messages.Call(c, "OnDestroy", null);
            if (c is MonoBehaviour m) { Coroutines.Stop(m, x => true); Invokes.Cancel(m, null); }
            c._destroyed = true;
            c._gameObject._components.Remove(c);
            components.Remove(c);
        }

        /// <summary>
        /// A child object is handled here by marking its root, whereas Unity warns that
        /// DontDestroyOnLoad only works for root GameObjects.
        /// </summary>
        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go = go.Root;
            go._dontDestroy = true;
            go._scene = Scenes.DontDestroyHandle;
        }
        #endregion

        #region cloning
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            BeginDefer();
            try
            {
                GameObject clone = CloneObject(srcGo, map, pairs);
                clone.name = srcGo.name + "(Clone)";
                Transform t = clone.transform;
                if (parent != null)
                {
                    if (!worldStays) { t._parent = parent; parent._children.Add(t); }
                    else
                    {
                        Vector3 p = srcGo.transform.position; Quaternion r = srcGo.transform.rotation;
                        t._parent = parent; parent._children.Add(t);
                        t.position = p; t.rotation = r;
                    }
                }
                else if (!position.HasValue)
                {
                    t.localPosition = srcGo.transform.position; t.localRotation = srcGo.transform.rotation;
                }
                if (position.HasValue) t.position = position.Value;
                if (rotation.HasValue) t.rotation = rotation.Value;
                foreach (var kv in pairs) CopyFields(kv.Key, kv.Value, map);
                return map[original];
            }
            finally { EndDefer(); }
        }

        private static GameObject CloneObject(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go._activeSelf = src._activeSelf;
            go.layer = src.layer; go.tag = src.tag;
            map[src] = go;
            Transform st = src.transform, t = go.transform;
            map[st] = t;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            if (st is RectTransform srt) pairs.Add(new KeyValuePair<Component, Component>(srt, t));
            foreach (Component c in src._components)
            {
                if (c is Transform || c._destroyed) continue;
                Component nc = Construct(go, c.GetType());
                go._components.Add(nc);
                components.Add(nc);
                _deferred.Add(nc);
                map[c] = nc;
                if (c is Behaviour b) ((Behaviour)nc)._enabled = b._enabled;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (Transform child in st._children)
            {
                GameObject cc = CloneObject(child.gameObject, map, pairs);
                cc.transform._parent = t;
                t._children.Add(cc.transform);
            }
            return go;
        }

        private static readonly Assembly _stubAssembly = typeof(Engine).Assembly;
        private static readonly object Skip = new object();

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                 && t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == _stubAssembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized && !engineType) continue;
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (engineType && (f.FieldType == typeof(Transform) && f.Name == "_parent" || f.Name == "_children")) continue;
                    object v = CopyValue(f.GetValue(src), map, depth, engineType);
                    if (v != Skip) f.SetValue(dst, v);
                }
            }
        }

        private static object CopyValue(object v, Dictionary<Object, Object> map, int depth, bool engineType)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (depth > 10) return Skip;
            if (t.Assembly == _stubAssembly && t.IsValueType && t.Namespace == "UnityEngine" && !t.IsGenericType) return v;
            if (t.IsArray)
            {
                var a = (Array)v;
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { object e = CopyValue(a.GetValue(i), map, depth + 1, engineType); na.SetValue(e == Skip ? null : e, i); }
                return na;
            }
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)
                || t.GetGenericTypeDefinition() == typeof(HashSet<>) || t.GetGenericTypeDefinition() == typeof(LinkedList<>)))
            {
                if (!engineType && t.GetGenericTypeDefinition() != typeof(List<>)) return Skip;
                if (t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                {
                    var d = (IDictionary)Activator.CreateInstance(t);
                    foreach (DictionaryEntry e in (IDictionary)v) d[CopyValue(e.Key, map, depth + 1, engineType)] = CopyValue(e.Value, map, depth + 1, engineType);
                    return d;
                }
                var items = new List<object>();
                foreach (object e in (IEnumerable)v) { object c = CopyValue(e, map, depth + 1, engineType); items.Add(c == Skip ? null : c); }
                if (t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var l = (IList)Activator.CreateInstance(t);
                    foreach (object e in items) l.Add(e);
                    return l;
                }
                object coll = Activator.CreateInstance(t);
                MethodInfo add = t.GetMethod(t.GetGenericTypeDefinition() == typeof(LinkedList<>) ? "AddLast" : "Add", new[] { t.GetGenericArguments()[0] });
                foreach (object e in items) add.Invoke(coll, new[] { e });
                return coll;
            }
            if (t.IsValueType || t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t))
            {
                object copy = t.IsValueType ? Activator.CreateInstance(t) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                if (!t.IsValueType) { ConstructorInfo ci = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null); if (ci != null) ci.Invoke(copy, null); }
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            return engineType ? v : Skip;
        }
        #endregion
    }
}

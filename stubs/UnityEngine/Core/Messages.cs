// Stand-in for Unity's script messaging: finds message methods by name (any access level) and calls them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Finds a message method by name on a type or its base types, taking the first with at most
    /// one parameter, and caches each lookup, misses included. Call logs exceptions through Debug,
    /// and when a MonoBehaviour's method returns an IEnumerator it starts it as a coroutine.
    /// </summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> _cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            var key = (type, name);
            if (_cache.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.ContainsGenericParameters) { m = mi; break; }
            _cache[key] = m;
            return m;
        }

        internal static object CallRaw(object target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name);
            return m == null ? null : Invoke(target, m, m.GetParameters().Length == 0 ? null : new[] { arg });
        }

        internal static bool Has(Type type, string name) { return Find(type, name) != null; }

        internal static object Call(object target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return null;
            object result = Invoke(target, m, m.GetParameters().Length == 0 ? null : new[] { arg });
            if (result is System.Collections.IEnumerator routine && target is MonoBehaviour mb)
                return mb.StartCoroutine(routine);
            return result;
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }
    }
}

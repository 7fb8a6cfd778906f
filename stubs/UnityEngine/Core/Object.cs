// Stand-in for UnityEngine.Object: names, Unity's null semantics, Destroy, Instantiate, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId = 1;
        private readonly int _id = _nextId++;
        private string _name;
        internal bool _destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        public int GetInstanceID() { return _id; }

        internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o._destroyed; }

        public static implicit operator bool(Object o) { return Alive(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !Alive(a), bNull = !Alive(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && !Alive(this)); }
        public override int GetHashCode() { return _id; }
        public override string ToString() { return (name ?? "") + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        /// <summary>
        /// The flag is ignored in this stub, so the call does the same as DestroyImmediate(obj);
        /// Unity refuses to destroy an asset unless allowDestroyingAssets is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Engine.DestroyNow(obj); }
        [Obsolete("use Destroy")] public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
        [Obsolete("use Destroy")] public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

        public static void DontDestroyOnLoad(Object target) { Engine.DontDestroyOnLoad(target); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        { return (T)Engine.Clone(original, parent, worldPositionStays, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        { return (T)Engine.Clone(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        { return (T)Engine.Clone(original, parent, true, position, rotation); }
        public static Object Instantiate(Object original) { return Engine.Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Engine.Clone(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) { return Engine.Clone(original, parent, worldPositionStays, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, null, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Engine.Clone(original, parent, true, position, rotation); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object FindObjectOfType(Type type) { return Engine.FindObjects(type).FirstOrDefault(); }
        public static Object[] FindObjectsOfType(Type type) { return Engine.FindObjects(type).ToArray(); }
    }
}

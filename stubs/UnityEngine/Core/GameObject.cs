// Stand-in for UnityEngine.GameObject: components, activation, tags, layers, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _isPrefab;
        internal bool _dontDestroy;
        internal int _scene;
        internal Transform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tag = "Untagged";
            _scene = Engine.SceneForNewObject();
            Engine.Register(this);
            _transform = (Transform)Engine.AddComponent(this, components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            foreach (Type t in components)
                if (t != typeof(Transform) && t != typeof(RectTransform)) Engine.AddComponent(this, t);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, whereas Unity throws when a tag is set that is not defined
        /// in the Tag Manager.
        /// </summary>
        public string tag { get; set; }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t.parent)
                    if (!t.gameObject._activeSelf) return false;
                return true;
            }
        }
        [Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public Scene scene { get { return new Scene(Root._scene); } }
        internal GameObject Root { get { return _transform == null ? this : _transform.root.gameObject; } }
        internal bool IsLive { get { return !_destroyed && !Root._isPrefab && activeInHierarchy; } }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            Engine.RefreshHierarchy(this);
        }

        public T AddComponent<T>() where T : Component { return (T)Engine.AddComponent(this, typeof(T)); }
        public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in _components) if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in _components) if (!c._destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() { return _components.Where(c => !c._destroyed && c is T).Cast<T>().ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public Component[] GetComponents(Type type) { return _components.Where(c => !c._destroyed && type.IsInstanceOfType(c)).ToArray(); }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in _transform._children.ToArray())
                foreach (GameObject g in child.gameObject.SelfAndDescendants()) yield return g;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return GetComponentsInChildren(type, includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return SelfAndDescendants().Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.GetComponents(type)).ToArray();
        }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive) { return GetComponentsInParent<T>(includeInactive).FirstOrDefault(); }
        public Component GetComponentInParent(Type type) { return GetComponentsInParent(type, false).FirstOrDefault(); }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            for (Transform t = _transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents(type));
            return list.ToArray();
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (Component c in _components.ToArray())
                if (!c._destroyed && c is MonoBehaviour && Messages.Has(c.GetType(), methodName))
                {
                    any = true;
                    Messages.Call(c, methodName, value);
                }
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        /// <summary>
        /// The options argument is ignored: every object on the path is sent DontRequireReceiver,
        /// so no error is logged even when nothing receives. With RequireReceiver, Unity logs an
        /// error in that case.
        /// </summary>
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            for (Transform t = _transform; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }
        /// <summary>
        /// The options argument is ignored here as well, so a broadcast that nobody receives stays
        /// silent, unlike Unity with RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (GameObject g in SelfAndDescendants().Where(g => g.activeInHierarchy).ToArray())
                g.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                GameObject root = Engine.LiveObjects().FirstOrDefault(g => g.transform.parent == null && g.name == parts[0]);
                Transform found = root == null ? null : root.transform.Find(parts[1]);
                return found != null && found.gameObject.activeInHierarchy ? found.gameObject : null;
            }
            return Engine.LiveObjects().FirstOrDefault(g => g.name == name);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws a
        /// UnityException.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return Engine.LiveObjects().FirstOrDefault(g => g.tag == tag); }
    }
}

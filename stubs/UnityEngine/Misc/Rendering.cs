// Stand-in for UnityEngine's renderers, materials and shaders: values only, plus camera culling that sends OnBecameVisible/OnBecameInvisible.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _found = new Dictionary<string, Shader>();

        private Shader() { name = ""; }

        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            // Any non-empty name gives a shader, cached per name and recreated once destroyed,
            // unlike Unity, which returns null when no shader has that name.
            if (!_found.TryGetValue(name, out Shader s) || !Alive(s)) _found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        private Shader _shader;
        private Dictionary<string, Color> _colors = new Dictionary<string, Color> { { "_Color", Color.white } };
        private Dictionary<string, float> _floats = new Dictionary<string, float>();
        private Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

        private Material() { name = ""; }
        public Material(Shader shader) : this() { _shader = shader; }
        public Material(Material source) : this()
        {
            name = source.name;
            _shader = source._shader;
            _colors = new Dictionary<string, Color>(source._colors);
            _floats = new Dictionary<string, float>(source._floats);
            _textures = new Dictionary<string, Texture>(source._textures);
            renderQueue = source.renderQueue;
        }

        public Shader shader { get { return _shader; } set { _shader = value; } }
        public int renderQueue { get; set; } = 2000;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string name, Color value) { _colors[name] = value; }
        public Color GetColor(string name) { return _colors.TryGetValue(name, out Color c) ? c : new Color(0f, 0f, 0f, 0f); }
        public void SetFloat(string name, float value) { _floats[name] = value; }
        public float GetFloat(string name) { return _floats.TryGetValue(name, out float f) ? f : 0f; }
        public void SetInt(string name, int value) { _floats[name] = value; }
        public int GetInt(string name) { return (int)GetFloat(name); }
    }

    public abstract class Renderer : Component
    {
        private static readonly List<Renderer> _all = new List<Renderer>();

        private bool _enabled = true;
        private Material[] _materials = new Material[0];
        private int _instancedFor, _visibleFor;

        static Renderer()
        {
            PlayerLoop.lateUpdate += Cull;
            PlayerLoop.reset += () => _all.Clear();
        }

        protected Renderer() { _all.Add(this); }

        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public bool isVisible { get { return _visibleFor != 0 && _visibleFor == GetInstanceID(); } }
        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get { return _materials.Length > 0 ? _materials[0] : null; }
            set { if (_materials.Length == 0) _materials = new Material[1]; _materials[0] = value; _instancedFor = 0; }
        }
        public Material[] sharedMaterials { get { return (Material[])_materials.Clone(); } set { _materials = (Material[])(value ?? new Material[0]).Clone(); _instancedFor = 0; } }

        // Like Unity: reading .material gives this renderer its own copy of the shared material (a clone makes its own copy again).
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { sharedMaterial = value; _instancedFor = GetInstanceID(); }
        }
        public Material[] materials { get { Instance(); return sharedMaterials; } set { sharedMaterials = value; _instancedFor = GetInstanceID(); } }

        private void Instance()
        {
            if (_instancedFor == GetInstanceID()) return;
            _instancedFor = GetInstanceID();
            for (int i = 0; i < _materials.Length; i++)
                if (Alive(_materials[i])) _materials[i] = new Material(_materials[i]) { name = _materials[i].name + " (Instance)" };
        }

        internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.zero); } }

        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Transform t = transform;
                Vector3 min = local.min, max = local.max;
                var b = new Bounds(t.TransformPoint(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(t.TransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
                return b;
            }
        }

        // After LateUpdate, like Unity's culling: a renderer is visible while enabled, active and inside some enabled camera's view.
        private static void Cull()
        {
            Camera[] cams = Camera.Live().ToArray();
            foreach (Renderer r in _all.ToArray())
            {
                if (r._destroyed) { _all.Remove(r); continue; }
                GameObject go = r.gameObject;
                if (go == null || !go.IsLive) continue;
                bool vis = false;
                if (r._enabled && cams.Length > 0)
                {
                    Bounds b = r.bounds;
                    foreach (Camera c in cams) if (c.Sees(b, go.layer)) { vis = true; break; }
                }
                if (vis == r.isVisible) continue;
                r._visibleFor = vis ? r.GetInstanceID() : 0;
                string message = vis ? "OnBecameVisible" : "OnBecameInvisible";
                foreach (Component c in go._components.ToArray())
                    if (!c._destroyed && c is MonoBehaviour && Messages.Has(c.GetType(), message)) Messages.Call(c, message, null);
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        private Sprite _sprite;
        private Vector2 _size;
        private bool _sizeSet;

        public Sprite sprite { get { return _sprite; } set { _sprite = value; } }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size
        {
            get { return _sizeSet ? _size : (Alive(_sprite) ? (Vector2)_sprite.bounds.size : Vector2.zero); }
            set { _size = value; _sizeSet = true; }
        }

        internal override Bounds LocalBounds
        {
            get
            {
                if (drawMode != SpriteDrawMode.Simple) return new Bounds(Vector3.zero, size);
                if (!Alive(_sprite)) return new Bounds(Vector3.zero, Vector3.zero);
                Bounds b = _sprite.bounds;
                Vector3 c = b.center;
                if (flipX) c.x = -c.x;
                if (flipY) c.y = -c.y;
                return new Bounds(c, b.size);
            }
        }
    }

    /// <summary>
    /// No mesh is read, so a MeshRenderer keeps the zero-size base bounds at its transform's
    /// position and is culled as a point, unlike Unity, which uses the mesh's bounds.
    /// </summary>
    public class MeshRenderer : Renderer { }
}

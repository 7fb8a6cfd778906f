// Stand-in for UnityEngine.Camera and Screen: projection values and real orthographic/perspective screen, viewport and world conversions (no rendering).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public static class Screen
    {
        /// <summary>
        /// Screen size is a fixed 1920 by 1080 until SetResolution changes it, unlike Unity, which
        /// reports the real window or display size.
        /// </summary>
        private const int DefaultWidth = 1920, DefaultHeight = 1080;
        private static int _width = DefaultWidth, _height = DefaultHeight;

        static Screen() { PlayerLoop.reset += Reset; }

        private static void Reset()
        {
            _width = DefaultWidth; _height = DefaultHeight; fullScreen = true; fullScreenMode = FullScreenMode.FullScreenWindow;
            sleepTimeout = -2;
        }

        public static int width { get { return _width; } }
        public static int height { get { return _height; } }
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static int sleepTimeout { get; set; } = -2;

        public static void SetResolution(int width, int height, bool fullscreen) { SetResolution(width, height, fullscreen, 0); }
        /// <summary>
        /// The new size takes effect at once and the refresh rate is ignored, unlike Unity, which
        /// applies a resolution change only once the current frame has finished.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            if (width <= 0 || height <= 0) return;
            _width = width; _height = height; fullScreen = fullscreen;
        }
    }

    public sealed class Camera : Behaviour
    {
        private static readonly List<Camera> _all = new List<Camera>();

        private float _aspect = -1f;
        private Rect _rect = new Rect(0f, 0f, 1f, 1f);

        static Camera() { PlayerLoop.reset += () => _all.Clear(); }

        public Camera() { _all.Add(this); }

        internal static IEnumerable<Camera> Live()
        {
            _all.RemoveAll(c => c._destroyed);
            return _all.Where(c => c.isActiveAndEnabled);
        }

        public static Camera main { get { return Live().FirstOrDefault(c => c.CompareTag("MainCamera")); } }
        public static Camera current { get { return null; } }

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.019607844f);

        public Rect rect { get { return _rect; } set { _rect = value; } }
        public Rect pixelRect
        {
            get { return new Rect(_rect.x * Screen.width, _rect.y * Screen.height, _rect.width * Screen.width, _rect.height * Screen.height); }
            set { _rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }
        public float aspect
        {
            get { return _aspect > 0f ? _aspect : pixelRect.height > 0f ? pixelRect.width / pixelRect.height : 1f; }
            set { _aspect = value; }
        }

        #region conversions
        // Camera space here: x right, y up, z = distance along the camera's forward.
        private Vector3 ToView(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
        private Vector3 FromView(Vector3 view) { return transform.position + transform.rotation * view; }
        private float HalfHeightAt(float z) { return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z; }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = ToView(position);
            float h = HalfHeightAt(v.z);
            if (Mathf.Abs(h) < 1e-12f) h = 1e-12f;
            return new Vector3(v.x / (2f * h * aspect) + 0.5f, v.y / (2f * h) + 0.5f, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeightAt(position.z);
            return FromView(new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        // Whether world bounds on a layer fall inside this camera's view volume (used for the renderers' visibility).
        internal bool Sees(Bounds b, int layer)
        {
            if ((cullingMask & (1 << layer)) == 0) return false;
            Vector3 min = b.min, max = b.max;
            float x0 = float.MaxValue, x1 = float.MinValue, y0 = float.MaxValue, y1 = float.MinValue, z0 = float.MaxValue, z1 = float.MinValue;
            int front = 0;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
                float z = ToView(corner).z;
                z0 = Mathf.Min(z0, z); z1 = Mathf.Max(z1, z);
                if (!orthographic && z <= 1e-4f) continue;
                Vector3 v = WorldToViewportPoint(corner);
                x0 = Mathf.Min(x0, v.x); x1 = Mathf.Max(x1, v.x); y0 = Mathf.Min(y0, v.y); y1 = Mathf.Max(y1, v.y);
                front++;
            }
            if (front == 0 || z1 < nearClipPlane || z0 > farClipPlane) return false;
            return x1 >= 0f && x0 <= 1f && y1 >= 0f && y0 <= 1f;
        }
        #endregion
    }
}

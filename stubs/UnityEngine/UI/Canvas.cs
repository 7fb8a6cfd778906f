// Stand-in for UnityEngine's Canvas, CanvasGroup, CanvasRenderer and RectTransformUtility (values and geometry, no rendering).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        private float _scaleFactor = 1f;

        public float scaleFactor
        {
            get { return _scaleFactor; }
            set
            {
                if (_scaleFactor == value) return;
                _scaleFactor = value;
                foreach (UIBehaviour b in GetComponentsInChildren<UIBehaviour>()) b.RectTransformDimensionsChanged();
            }
        }
        public float referencePixelsPerUnit { get; set; } = 100f;
        public int sortingOrder { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { if (m_Interactable != value) { m_Interactable = value; Notify(); } } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { if (m_BlocksRaycasts != value) { m_BlocksRaycasts = value; Notify(); } } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { if (m_IgnoreParentGroups != value) { m_IgnoreParentGroups = value; Notify(); } } }

        private void OnEnable() { Notify(); }
        private void OnDisable() { Notify(); }

        private void Notify()
        {
            if (gameObject == null) return;
            foreach (UIBehaviour b in GetComponentsInChildren<UIBehaviour>()) b.CanvasGroupChanged();
        }

        internal static bool AllowsInteraction(GameObject go) { return Allows(go, g => g.interactable); }
        internal static bool BlocksRaycasts(GameObject go) { return Allows(go, g => g.blocksRaycasts); }

        private static bool Allows(GameObject go, System.Func<CanvasGroup, bool> test)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.isActiveAndEnabled) continue;
                    if (!test(g)) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }

        // The alpha the group's content gets: product of the enabled groups up to the first that ignores its parents.
        internal static float Alpha(GameObject go)
        {
            float a = 1f;
            for (Transform t = go.transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.isActiveAndEnabled) continue;
                    a *= g.alpha;
                    if (g.ignoreParentGroups) return a;
                }
            return a;
        }
    }

    public sealed class CanvasRenderer : Component
    {
        private Color _from = Color.white, _to = Color.white;
        private float _start, _duration;
        private bool _unscaled;

        /// <summary>
        /// GetColor works out the fade from the current time on every call. Unity's CanvasRenderer
        /// instead holds a plain color that the Graphic's tween sets each frame, and it keeps alpha
        /// apart through GetAlpha and SetAlpha.
        /// </summary>
        public Color GetColor()
        {
            if (_duration <= 0f) return _to;
            float now = _unscaled ? Time.unscaledTime : Time.time;
            return Color.Lerp(_from, _to, (now - _start) / _duration);
        }
        public void SetColor(Color color) { _from = _to = color; _duration = 0f; }

        internal void Fade(Color target, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            Color from = GetColor();
            Color to = new Color(useRGB ? target.r : from.r, useRGB ? target.g : from.g, useRGB ? target.b : from.b, useAlpha ? target.a : from.a);
            if (duration <= 0f) { SetColor(to); return; }
            _from = from; _to = to; _duration = duration; _unscaled = ignoreTimeScale;
            _start = ignoreTimeScale ? Time.unscaledTime : Time.time;
        }
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            if (rect == null) return false;
            return ScreenToLocal(rect, screenPoint, out Vector2 local) && rect.rect.Contains(local);
        }

        /// <summary>
        /// This stub takes no camera. It uses the screen point as a world point at the rect's depth
        /// and returns true for any non-null rect. Unity's ScreenPointToLocalPointInRectangle
        /// returns false when the ray misses the rect's plane.
        /// </summary>
        internal static bool ScreenToLocal(RectTransform rect, Vector2 screenPoint, out Vector2 localPoint)
        {
            localPoint = rect == null ? Vector2.zero : (Vector2)rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return rect != null;
        }
    }
}

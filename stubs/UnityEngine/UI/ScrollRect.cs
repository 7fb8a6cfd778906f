// Stand-in for UnityEngine.UI.ScrollRect: content moved inside a viewport by drags, inertia and normalized positions (no rendering).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// This stub has no scrollbars and does not implement IScrollHandler, so a mouse wheel moves
    /// nothing. It also has no layout rebuild before the bounds are read.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private float m_Elasticity = 0.1f;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 m_Velocity;
        private bool m_Dragging;
        private Vector2 m_PointerStartLocalCursor, m_ContentStartPosition;
        private Bounds m_ContentBounds, m_ViewBounds, m_PrevContentBounds, m_PrevViewBounds;
        private Vector2 m_PrevPosition;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        public float elasticity { get { return m_Elasticity; } set { m_Elasticity = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        protected RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : transform as RectTransform; } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get { return GetNormalizedPosition(0); } set { SetNormalizedPosition(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalizedPosition(1); } set { SetNormalizedPosition(value, 1); } }

        protected override void Awake()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
        }

        public virtual void StopMovement() { m_Velocity = Vector2.zero; }

        protected override void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }

        private float GetNormalizedPosition(int axis)
        {
            UpdateBounds();
            if (m_ContentBounds.size[axis] <= m_ViewBounds.size[axis]) return m_ViewBounds.min[axis] > m_ContentBounds.min[axis] ? 1f : 0f;
            return (m_ViewBounds.min[axis] - m_ContentBounds.min[axis]) / (m_ContentBounds.size[axis] - m_ViewBounds.size[axis]);
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            UpdateBounds();
            float hiddenLength = m_ContentBounds.size[axis] - m_ViewBounds.size[axis];
            float contentMin = m_ViewBounds.min[axis] - value * hiddenLength;
            Vector3 localPosition = m_Content.localPosition;
            float newLocal = localPosition[axis] + contentMin - m_ContentBounds.min[axis];
            if (Mathf.Abs(localPosition[axis] - newLocal) > 0.01f)
            {
                localPosition[axis] = newLocal;
                m_Content.localPosition = localPosition;
                m_Velocity[axis] = 0f;
                UpdateBounds();
            }
        }

        /// <summary>
        /// Content smaller than the viewport keeps its own bounds here. Unity grows those bounds to
        /// the viewport size around the content's pivot. Without that, Elastic and Clamped movement
        /// pull small content against one edge of the view.
        /// </summary>
        private void UpdateBounds()
        {
            RectTransform view = viewRect;
            m_ViewBounds = view == null ? new Bounds() : new Bounds(view.rect.center, view.rect.size);
            m_ContentBounds = GetContentBounds(view);
        }

        private Bounds GetContentBounds(RectTransform view)
        {
            if (m_Content == null || view == null) return new Bounds();
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            foreach (Vector3 c in corners)
            {
                Vector3 p = view.InverseTransformPoint(c);
                min = Vector3.Min(p, min);
                max = Vector3.Max(p, max);
            }
            var bounds = new Bounds(min, Vector3.zero);
            bounds.Encapsulate(max);
            return bounds;
        }

        private Vector2 CalculateOffset(Vector2 delta)
        {
            Vector2 offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted) return offset;
            Vector2 min = m_ContentBounds.min, max = m_ContentBounds.max;
            if (m_Horizontal)
            {
                min.x += delta.x; max.x += delta.x;
                if (min.x > m_ViewBounds.min.x) offset.x = m_ViewBounds.min.x - min.x;
                else if (max.x < m_ViewBounds.max.x) offset.x = m_ViewBounds.max.x - max.x;
            }
            if (m_Vertical)
            {
                min.y += delta.y; max.y += delta.y;
                if (max.y < m_ViewBounds.max.y) offset.y = m_ViewBounds.max.y - max.y;
                else if (min.y > m_ViewBounds.min.y) offset.y = m_ViewBounds.min.y - min.y;
            }
            return offset;
        }

        private static float RubberDelta(float overStretching, float viewSize)
        {
            return (1f - 1f / (Mathf.Abs(overStretching) * 0.55f / viewSize + 1f)) * viewSize * Mathf.Sign(overStretching);
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (!m_Horizontal) position.x = m_Content.anchoredPosition.x;
            if (!m_Vertical) position.y = m_Content.anchoredPosition.y;
            if (position != m_Content.anchoredPosition)
            {
                m_Content.anchoredPosition = position;
                UpdateBounds();
            }
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            UpdateBounds();
            float dt = Time.unscaledDeltaTime;
            Vector2 offset = CalculateOffset(Vector2.zero);
            if (!m_Dragging && (offset != Vector2.zero || m_Velocity != Vector2.zero))
            {
                Vector2 position = m_Content.anchoredPosition;
                for (int axis = 0; axis < 2; axis++)
                {
                    if (m_MovementType == MovementType.Elastic && offset[axis] != 0f)
                    {
                        float speed = m_Velocity[axis];
                        position[axis] = Mathf.SmoothDamp(m_Content.anchoredPosition[axis], m_Content.anchoredPosition[axis] + offset[axis], ref speed, m_Elasticity, Mathf.Infinity, dt);
                        if (Mathf.Abs(speed) < 1f) speed = 0f;
                        m_Velocity[axis] = speed;
                    }
                    else if (m_Inertia)
                    {
                        m_Velocity[axis] *= Mathf.Pow(m_DecelerationRate, dt);
                        if (Mathf.Abs(m_Velocity[axis]) < 1f) m_Velocity[axis] = 0f;
                        position[axis] += m_Velocity[axis] * dt;
                    }
                    else m_Velocity[axis] = 0f;
                }
                if (m_MovementType == MovementType.Clamped)
                {
                    offset = CalculateOffset(position - m_Content.anchoredPosition);
                    position += offset;
                }
                SetContentAnchoredPosition(position);
            }
            if (m_Dragging && m_Inertia && dt > 0f)
                m_Velocity = Vector2.Lerp(m_Velocity, (m_Content.anchoredPosition - m_PrevPosition) / dt, dt * 10f);
            if (m_ViewBounds != m_PrevViewBounds || m_ContentBounds != m_PrevContentBounds || m_Content.anchoredPosition != m_PrevPosition)
            {
                m_PrevPosition = m_Content.anchoredPosition;
                m_PrevViewBounds = m_ViewBounds;
                m_PrevContentBounds = m_ContentBounds;
                m_OnValueChanged.Invoke(normalizedPosition);
            }
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) m_Velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            UpdateBounds();
            RectTransformUtility.ScreenToLocal(viewRect, eventData.position, out m_PointerStartLocalCursor);
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) m_Dragging = false;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            if (!RectTransformUtility.ScreenToLocal(viewRect, eventData.position, out Vector2 local)) return;
            UpdateBounds();
            Vector2 position = m_ContentStartPosition + (local - m_PointerStartLocalCursor);
            Vector2 offset = CalculateOffset(position - m_Content.anchoredPosition);
            position += offset;
            if (m_MovementType == MovementType.Elastic)
            {
                if (offset.x != 0f) position.x -= RubberDelta(offset.x, m_ViewBounds.size.x);
                if (offset.y != 0f) position.y -= RubberDelta(offset.y, m_ViewBounds.size.y);
            }
            SetContentAnchoredPosition(position);
        }
    }
}

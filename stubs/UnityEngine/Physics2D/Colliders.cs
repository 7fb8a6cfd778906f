// Stand-in for Unity's 2D colliders (Collider2D, BoxCollider2D, CircleCollider2D, PolygonCollider2D): world shapes from the Transform.
using System;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        [SerializeField] private bool m_IsTrigger;
        [SerializeField] private Vector2 m_Offset;

        protected Collider2D() { PhysicsWorld2D.Register(this); }

        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                if (!Alive(this) || _gameObject == null) return null;
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D rb = t.gameObject.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        public Bounds bounds
        {
            get
            {
                if (!isActiveAndEnabled) return new Bounds();
                Shape2D s = WorldShape();
                var b = new Bounds();
                b.SetMinMax(new Vector3(s.min.x, s.min.y, transform.position.z), new Vector3(s.max.x, s.max.y, transform.position.z));
                return b;
            }
        }

        public bool OverlapPoint(Vector2 point) { return isActiveAndEnabled && WorldShape().Contains(point); }

        internal abstract Shape2D BuildShape();

        internal Shape2D WorldShape()
        {
            Shape2D s = BuildShape();
            s.collider = this;
            return s;
        }

        internal Vector2 WorldPoint(Vector2 local) { return transform.TransformPoint(local + m_Offset); }

        internal float ScaleFactor
        {
            get { Vector3 s = transform.lossyScale; return Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = Vector2.one;

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        internal override Shape2D BuildShape()
        {
            Vector2 h = m_Size * 0.5f;
            return Shape2D.Polygon(new[] { WorldPoint(new Vector2(-h.x, -h.y)), WorldPoint(new Vector2(h.x, -h.y)), WorldPoint(new Vector2(h.x, h.y)), WorldPoint(new Vector2(-h.x, h.y)) });
        }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] private float m_Radius = 0.5f;

        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal override Shape2D BuildShape() { return Shape2D.Circle(WorldPoint(Vector2.zero), m_Radius * ScaleFactor); }
    }

    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] private Vector2[] m_Points =
            { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        /// <summary>
        /// Only one outline is kept here, while Unity's PolygonCollider2D can hold several paths
        /// through pathCount and SetPath, and its points property reads and writes the first of
        /// them.
        /// </summary>
        public Vector2[] points
        {
            get { return (Vector2[])m_Points.Clone(); }
            set { m_Points = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        internal override Shape2D BuildShape()
        {
            var pts = new Vector2[m_Points.Length];
            for (int i = 0; i < pts.Length; i++) pts[i] = WorldPoint(m_Points[i]);
            return Shape2D.Polygon(pts);
        }
    }
}

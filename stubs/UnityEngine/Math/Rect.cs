// Stand-in for UnityEngine's Rect (math only).
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Stores a rectangle as a corner position plus a width and height, which may be negative.
    /// Setting xMin or yMin moves that edge and keeps the opposite edge fixed, while setting xMax
    /// or yMax changes only the width or height. Unity's Rect also has MinMaxRect,
    /// NormalizedToPoint and PointToNormalized, which this stub lacks.
    /// </summary>
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        [SerializeField] private float m_XMin;
        [SerializeField] private float m_YMin;
        [SerializeField] private float m_Width;
        [SerializeField] private float m_Height;

        public Rect(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }
        public Rect(Rect source) : this(source.m_XMin, source.m_YMin, source.m_Width, source.m_Height) { }

        public static Rect zero => new Rect(0f, 0f, 0f, 0f);

        public void Set(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }

        public float x { get => m_XMin; set => m_XMin = value; }
        public float y { get => m_YMin; set => m_YMin = value; }
        public float width { get => m_Width; set => m_Width = value; }
        public float height { get => m_Height; set => m_Height = value; }

        public Vector2 position
        {
            get => new Vector2(m_XMin, m_YMin);
            set { m_XMin = value.x; m_YMin = value.y; }
        }

        public Vector2 size
        {
            get => new Vector2(m_Width, m_Height);
            set { m_Width = value.x; m_Height = value.y; }
        }

        public Vector2 center
        {
            get => new Vector2(x + m_Width / 2f, y + m_Height / 2f);
            set { m_XMin = value.x - m_Width / 2f; m_YMin = value.y - m_Height / 2f; }
        }

        public Vector2 min
        {
            get => new Vector2(xMin, yMin);
            set { xMin = value.x; yMin = value.y; }
        }

        public Vector2 max
        {
            get => new Vector2(xMax, yMax);
            set { xMax = value.x; yMax = value.y; }
        }

        public float xMin
        {
            get => m_XMin;
            set { float oldxmax = xMax; m_XMin = value; m_Width = oldxmax - m_XMin; }
        }

        public float yMin
        {
            get => m_YMin;
            set { float oldymax = yMax; m_YMin = value; m_Height = oldymax - m_YMin; }
        }

        public float xMax
        {
            get => m_Width + m_XMin;
            set => m_Width = value - m_XMin;
        }

        public float yMax
        {
            get => m_Height + m_YMin;
            set => m_Height = value - m_YMin;
        }

        public bool Contains(Vector2 point) => point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        public bool Contains(Vector3 point) => Contains(new Vector2(point.x, point.y));

        public bool Contains(Vector3 point, bool allowInverse)
        {
            if (!allowInverse) return Contains(point);
            bool xOk = (m_Width < 0f && point.x <= m_XMin && point.x > m_XMin + m_Width) || (m_Width >= 0f && point.x >= m_XMin && point.x < m_XMin + m_Width);
            bool yOk = (m_Height < 0f && point.y <= m_YMin && point.y > m_YMin + m_Height) || (m_Height >= 0f && point.y >= m_YMin && point.y < m_YMin + m_Height);
            return xOk && yOk;
        }

        static Rect OrderMinMax(Rect rect)
        {
            if (rect.m_Width < 0f) { rect.m_XMin += rect.m_Width; rect.m_Width = -rect.m_Width; }
            if (rect.m_Height < 0f) { rect.m_YMin += rect.m_Height; rect.m_Height = -rect.m_Height; }
            return rect;
        }

        public bool Overlaps(Rect other) =>
            other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;

        public bool Overlaps(Rect other, bool allowInverse)
        {
            Rect self = this;
            if (allowInverse) { self = OrderMinMax(self); other = OrderMinMax(other); }
            return self.Overlaps(other);
        }

        public static bool operator ==(Rect lhs, Rect rhs) => lhs.Equals(rhs);
        public static bool operator !=(Rect lhs, Rect rhs) => !lhs.Equals(rhs);

        public override bool Equals(object other) => other is Rect r && Equals(r);
        public bool Equals(Rect other) => m_XMin == other.m_XMin && m_YMin == other.m_YMin && m_Width == other.m_Width && m_Height == other.m_Height;
        public override int GetHashCode() => m_XMin.GetHashCode() ^ (m_Width.GetHashCode() << 2) ^ (m_YMin.GetHashCode() >> 2) ^ (m_Height.GetHashCode() >> 1);

        public override string ToString() => ToString("F2");
        public string ToString(string format) => string.Format(CultureInfo.InvariantCulture, "(x:{0}, y:{1}, width:{2}, height:{3})",
            Mathf.Format(x, format, "F2"), Mathf.Format(y, format, "F2"),
            Mathf.Format(width, format, "F2"), Mathf.Format(height, format, "F2"));
    }
}

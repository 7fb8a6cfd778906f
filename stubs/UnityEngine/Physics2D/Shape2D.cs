// Stand-in for Box2D's shape geometry behind Unity's 2D physics: world-space circles and polygons, overlap, raycast, shape cast.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class Shape2D
    {
        internal Collider2D collider;
        internal Rigidbody2D body;
        internal bool isCircle;
        internal Vector2 center;
        internal float radius;
        internal Vector2[] verts;
        internal Vector2[] normals;
        internal Vector2 min, max;

        internal static Shape2D Circle(Vector2 c, float r)
        {
            r = Mathf.Abs(r);
            return new Shape2D { isCircle = true, center = c, radius = r, min = c - new Vector2(r, r), max = c + new Vector2(r, r) };
        }

        /// <summary>
        /// The points are used as given, in any number and with concave outlines left whole. Box2D
        /// polygons are convex with at most eight vertices, and Unity splits a concave
        /// PolygonCollider2D path into such pieces.
        /// </summary>
        internal static Shape2D Polygon(Vector2[] pts)
        {
            var s = new Shape2D { verts = pts };
            float area = 0f;
            for (int i = 0; i < pts.Length; i++) area += Cross(pts[i], pts[(i + 1) % pts.Length]);
            if (area < 0f) Array.Reverse(pts);
            s.normals = new Vector2[pts.Length];
            s.min = s.max = pts.Length > 0 ? pts[0] : Vector2.zero;
            for (int i = 0; i < pts.Length; i++)
            {
                Vector2 e = pts[(i + 1) % pts.Length] - pts[i];
                s.normals[i] = new Vector2(e.y, -e.x).normalized;
                s.min = Vector2.Min(s.min, pts[i]);
                s.max = Vector2.Max(s.max, pts[i]);
            }
            Vector2 sum = Vector2.zero;
            foreach (Vector2 p in pts) sum += p;
            s.center = pts.Length > 0 ? sum / pts.Length : Vector2.zero;
            return s;
        }

        internal static Shape2D Box(Vector2 center, Vector2 size, float angle)
        {
            Vector2 h = size * 0.5f;
            float c = Mathf.Cos(angle * Mathf.Deg2Rad), s = Mathf.Sin(angle * Mathf.Deg2Rad);
            var pts = new Vector2[4];
            Vector2[] local = { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) };
            for (int i = 0; i < 4; i++) pts[i] = center + new Vector2(local[i].x * c - local[i].y * s, local[i].x * s + local[i].y * c);
            return Polygon(pts);
        }

        internal static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

        internal bool AabbOverlaps(Shape2D o, float slop)
        {
            return min.x <= o.max.x + slop && max.x + slop >= o.min.x && min.y <= o.max.y + slop && max.y + slop >= o.min.y;
        }

        #region point and ray
        internal bool Contains(Vector2 p)
        {
            if (isCircle) return (p - center).sqrMagnitude <= radius * radius;
            bool inside = false;
            for (int i = 0, j = verts.Length - 1; i < verts.Length; j = i++)
            {
                Vector2 a = verts[i], b = verts[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside;
        }

        // Closest point on the outline, with the outward normal of that edge (polygons) or of the circle.
        internal float ClosestOnOutline(Vector2 p, out Vector2 q, out Vector2 normal)
        {
            if (isCircle)
            {
                Vector2 d = p - center;
                normal = d.sqrMagnitude > 1e-12f ? d.normalized : Vector2.up;
                q = center + normal * radius;
                return (p - q).magnitude;
            }
            float best = float.PositiveInfinity;
            q = p; normal = Vector2.up;
            for (int i = 0; i < verts.Length; i++)
            {
                Vector2 c = ClosestOnSegment(p, verts[i], verts[(i + 1) % verts.Length]);
                float d = (p - c).sqrMagnitude;
                if (d < best) { best = d; q = c; normal = normals[i]; }
            }
            return Mathf.Sqrt(best);
        }

        internal static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 e = b - a;
            float len = e.sqrMagnitude;
            if (len < 1e-12f) return a;
            return a + e * Mathf.Clamp01(Vector2.Dot(p - a, e) / len);
        }

        internal static bool RaySegment(Vector2 o, Vector2 d, Vector2 a, Vector2 b, out float t)
        {
            t = 0f;
            Vector2 e = b - a;
            float den = Cross(d, e);
            if (Mathf.Abs(den) < 1e-12f) return false;
            Vector2 ao = a - o;
            t = Cross(ao, e) / den;
            float s = Cross(ao, d) / den;
            return t >= 0f && s >= 0f && s <= 1f;
        }

        internal static bool RayCircle(Vector2 o, Vector2 d, Vector2 c, float r, out float t)
        {
            t = 0f;
            Vector2 m = o - c;
            float b = Vector2.Dot(m, d), cc = m.sqrMagnitude - r * r;
            if (cc > 0f && b > 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            t = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
            return true;
        }

        // Ray from outside the shape (d is unit length): nearest entry within maxDist.
        internal bool Raycast(Vector2 o, Vector2 d, float maxDist, out float t, out Vector2 normal)
        {
            normal = Vector2.zero;
            if (isCircle)
            {
                if (!RayCircle(o, d, center, radius, out t) || t > maxDist) return false;
                normal = (o + d * t - center).normalized;
                return true;
            }
            t = float.PositiveInfinity;
            for (int i = 0; i < verts.Length; i++)
                if (RaySegment(o, d, verts[i], verts[(i + 1) % verts.Length], out float ti) && ti < t) { t = ti; normal = normals[i]; }
            return !float.IsPositiveInfinity(t) && t <= maxDist;
        }
        #endregion

        #region overlap
        // Separation (negative when penetrating) between this shape (A) and o (B), normal from A towards B,
        // and up to two contact points; false when they are farther apart than slop.
        internal bool Touch(Shape2D o, float slop, out Vector2 normal, out float separation, List<Vector2> points)
        {
            points?.Clear();
            if (isCircle && o.isCircle)
            {
                Vector2 dv = o.center - center;
                float dist = dv.magnitude;
                separation = dist - radius - o.radius;
                normal = dist > 1e-6f ? dv / dist : Vector2.up;
                if (separation > slop) return false;
                points?.Add(((center + normal * radius) + (o.center - normal * o.radius)) * 0.5f);
                return true;
            }
            if (!isCircle && o.isCircle) return PolygonCircle(this, o, slop, out normal, out separation, points);
            if (isCircle)
            {
                bool r = PolygonCircle(o, this, slop, out normal, out separation, points);
                normal = -normal;
                return r;
            }
            return PolygonPolygon(this, o, slop, out normal, out separation, points);
        }

        private static bool PolygonCircle(Shape2D a, Shape2D b, float slop, out Vector2 normal, out float separation, List<Vector2> points)
        {
            bool inside = a.Contains(b.center);
            float d = a.ClosestOnOutline(b.center, out Vector2 q, out Vector2 en);
            if (inside) { normal = en; separation = -d - b.radius; }
            else
            {
                separation = d - b.radius;
                normal = d > 1e-6f ? (b.center - q) / d : en;
            }
            if (separation > slop) return false;
            points?.Add(q);
            return true;
        }

        private static bool PolygonPolygon(Shape2D a, Shape2D b, float slop, out Vector2 normal, out float separation, List<Vector2> points)
        {
            normal = Vector2.up; separation = 0f;
            var found = new List<Vector2>();
            bool overlap = false;
            for (int i = 0; i < a.verts.Length; i++)
                for (int j = 0; j < b.verts.Length; j++)
                    if (SegmentsCross(a.verts[i], a.verts[(i + 1) % a.verts.Length], b.verts[j], b.verts[(j + 1) % b.verts.Length], out Vector2 x))
                    { overlap = true; found.Add(x); }
            foreach (Vector2 v in a.verts) if (b.Contains(v)) { overlap = true; found.Add(v); }
            foreach (Vector2 v in b.verts) if (a.Contains(v)) { overlap = true; found.Add(v); }
            if (overlap)
            {
                float best = float.PositiveInfinity;
                foreach (Vector2 axis in Axes(a, b))
                {
                    Project(a, axis, out float minA, out float maxA);
                    Project(b, axis, out float minB, out float maxB);
                    float up = maxA - minB, down = maxB - minA;
                    if (up < best) { best = up; normal = axis; }
                    if (down < best) { best = down; normal = -axis; }
                }
                separation = -best;
            }
            else
            {
                float best = float.PositiveInfinity;
                foreach (bool fromA in new[] { true, false })
                {
                    Shape2D p = fromA ? a : b, e = fromA ? b : a;
                    foreach (Vector2 v in p.verts)
                    {
                        float d = e.ClosestOnOutline(v, out Vector2 q, out Vector2 en);
                        if (d < best - 1e-6f)
                        {
                            best = d;
                            Vector2 dir = d > 1e-6f ? (fromA ? q - v : v - q) / d : (fromA ? -en : en);
                            normal = dir;
                        }
                    }
                }
                separation = best;
                if (separation > slop) return false;
                foreach (bool fromA in new[] { true, false })
                {
                    Shape2D p = fromA ? a : b, e = fromA ? b : a;
                    foreach (Vector2 v in p.verts)
                        if (e.ClosestOnOutline(v, out Vector2 q, out Vector2 en) <= best + 1e-3f) found.Add((v + q) * 0.5f);
                }
            }
            if (points != null) ReducePoints(found, normal, points);
            return true;
        }

        private static IEnumerable<Vector2> Axes(Shape2D a, Shape2D b)
        {
            foreach (Vector2 n in a.normals) yield return n;
            foreach (Vector2 n in b.normals) yield return n;
        }

        private static void Project(Shape2D s, Vector2 axis, out float min, out float max)
        {
            min = float.PositiveInfinity; max = float.NegativeInfinity;
            foreach (Vector2 v in s.verts) { float p = Vector2.Dot(v, axis); min = Mathf.Min(min, p); max = Mathf.Max(max, p); }
        }

        private static void ReducePoints(List<Vector2> found, Vector2 normal, List<Vector2> points)
        {
            if (found.Count == 0) return;
            Vector2 tangent = new Vector2(-normal.y, normal.x);
            Vector2 lo = found[0], hi = found[0];
            foreach (Vector2 p in found)
            {
                if (Vector2.Dot(p, tangent) < Vector2.Dot(lo, tangent)) lo = p;
                if (Vector2.Dot(p, tangent) > Vector2.Dot(hi, tangent)) hi = p;
            }
            points.Add(lo);
            if ((hi - lo).sqrMagnitude > 1e-8f) points.Add(hi);
        }

        internal static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d, out Vector2 x)
        {
            x = Vector2.zero;
            Vector2 r = b - a, s = d - c;
            float den = Cross(r, s);
            if (Mathf.Abs(den) < 1e-12f) return false;
            float t = Cross(c - a, s) / den, u = Cross(c - a, r) / den;
            if (t < 0f || t > 1f || u < 0f || u > 1f) return false;
            x = a + r * t;
            return true;
        }
        #endregion

        #region shape cast
        // Moves this shape along unit direction d: the first distance at which it touches target,
        // the target's surface normal there (facing the mover) and the contact point.
        internal bool Cast(Vector2 d, float maxDist, Shape2D target, out float t, out Vector2 normal, out Vector2 point)
        {
            t = float.PositiveInfinity; normal = Vector2.zero; point = Vector2.zero;
            if (isCircle && target.isCircle)
            {
                if (!RayCircle(center, d, target.center, radius + target.radius, out t)) return false;
                normal = (center + d * t - target.center).normalized;
                point = target.center + normal * target.radius;
            }
            else if (isCircle) CirclePolygonCast(center, radius, d, target, ref t, ref normal, ref point);
            else if (target.isCircle)
            {
                CirclePolygonCast(target.center, target.radius, -d, this, ref t, ref normal, ref point);
                if (float.IsPositiveInfinity(t)) return false;
                normal = -normal;
                point += d * t;
            }
            else
            {
                for (int k = 0; k < 2; k++)
                {
                    Shape2D mover = k == 0 ? this : target, other = k == 0 ? target : this;
                    Vector2 dir = k == 0 ? d : -d;
                    foreach (Vector2 v in mover.verts)
                        for (int i = 0; i < other.verts.Length; i++)
                            if (RaySegment(v, dir, other.verts[i], other.verts[(i + 1) % other.verts.Length], out float ti) && ti < t)
                            {
                                t = ti;
                                normal = k == 0 ? other.normals[i] : -other.normals[i];
                                point = k == 0 ? v + d * ti : v;
                            }
                }
            }
            return !float.IsPositiveInfinity(t) && t <= maxDist;
        }

        private static void CirclePolygonCast(Vector2 c, float r, Vector2 d, Shape2D poly, ref float t, ref Vector2 normal, ref Vector2 point)
        {
            for (int i = 0; i < poly.verts.Length; i++)
            {
                Vector2 a = poly.verts[i], b = poly.verts[(i + 1) % poly.verts.Length], n = poly.normals[i];
                if (RaySegment(c, d, a + n * r, b + n * r, out float ti) && ti < t) { t = ti; normal = n; point = c + d * ti - n * r; }
                if (RayCircle(c, d, a, r, out ti) && ti < t) { t = ti; normal = (c + d * ti - a).normalized; point = a; }
            }
        }
        #endregion

        #region mass
        // Area, centroid and polar inertia per unit mass about the centroid.
        internal void MassData(out float area, out Vector2 centroid, out float inertiaPerMass)
        {
            if (isCircle)
            {
                area = Mathf.PI * radius * radius; centroid = center; inertiaPerMass = radius * radius * 0.5f;
                return;
            }
            float a = 0f, inertia = 0f;
            Vector2 c = Vector2.zero, o = verts.Length > 0 ? verts[0] : Vector2.zero;
            for (int i = 0; i < verts.Length; i++)
            {
                Vector2 p = verts[i] - o, q = verts[(i + 1) % verts.Length] - o;
                float cr = Cross(p, q);
                a += cr * 0.5f;
                c += (p + q) * cr / 6f;
                inertia += cr * (Vector2.Dot(p, p) + Vector2.Dot(p, q) + Vector2.Dot(q, q)) / 12f;
            }
            area = Mathf.Abs(a);
            if (area < 1e-9f) { centroid = center; inertiaPerMass = 0f; return; }
            c /= a;
            centroid = o + c;
            inertiaPerMass = Mathf.Abs(inertia / a - c.sqrMagnitude);
        }
        #endregion
    }
}

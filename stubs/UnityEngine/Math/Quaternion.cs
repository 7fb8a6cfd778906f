// Stand-in for UnityEngine's Quaternion (math only).
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public const float kEpsilon = 1E-06f;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return x;
                    case 1: return y;
                    case 2: return z;
                    case 3: return w;
                    default: throw new IndexOutOfRangeException("Invalid Quaternion index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    case 2: z = value; break;
                    case 3: w = value; break;
                    default: throw new IndexOutOfRangeException("Invalid Quaternion index!");
                }
            }
        }

        public void Set(float newX, float newY, float newZ, float newW) { x = newX; y = newY; z = newZ; w = newW; }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs) => new Quaternion(
            lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
            lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
            lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
            lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float x2 = rotation.x * 2f, y2 = rotation.y * 2f, z2 = rotation.z * 2f;
            float xx = rotation.x * x2, yy = rotation.y * y2, zz = rotation.z * z2;
            float xy = rotation.x * y2, xz = rotation.x * z2, yz = rotation.y * z2;
            float wx = rotation.w * x2, wy = rotation.w * y2, wz = rotation.w * z2;
            Vector3 res;
            res.x = (1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z;
            res.y = (xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z;
            res.z = (xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z;
            return res;
        }

        static bool IsEqualUsingDot(float dot) => dot > 1f - kEpsilon;

        public static bool operator ==(Quaternion lhs, Quaternion rhs) => IsEqualUsingDot(Dot(lhs, rhs));
        public static bool operator !=(Quaternion lhs, Quaternion rhs) => !(lhs == rhs);

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public static float Angle(Quaternion a, Quaternion b)
        {
            float dot = Math.Min(Math.Abs(Dot(a, b)), 1f);
            return IsEqualUsingDot(dot) ? 0f : (float)Math.Acos(dot) * 2f * Mathf.Rad2Deg;
        }

        public static Quaternion Normalize(Quaternion q)
        {
            float mag = (float)Math.Sqrt(Dot(q, q));
            if (mag < Mathf.Epsilon) return identity;
            return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
        }

        public void Normalize() { this = Normalize(this); }
        public Quaternion normalized => Normalize(this);

        public static Quaternion Inverse(Quaternion rotation)
        {
            float n = Dot(rotation, rotation);
            if (n < Mathf.Epsilon) return rotation;
            float inv = 1f / n;
            return new Quaternion(-rotation.x * inv, -rotation.y * inv, -rotation.z * inv, rotation.w * inv);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float mag = axis.magnitude;
            if (mag < Mathf.Epsilon || float.IsNaN(mag)) return identity;
            double half = angle * Mathf.Deg2Rad * 0.5;
            float s = (float)Math.Sin(half) / mag;
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        // Unity order: rotate about z, then x, then y (q = qy * qx * qz).
        public static Quaternion Euler(float x, float y, float z)
        {
            double hx = x * Math.PI / 360.0, hy = y * Math.PI / 360.0, hz = z * Math.PI / 360.0;
            double cx = Math.Cos(hx), sx = Math.Sin(hx);
            double cy = Math.Cos(hy), sy = Math.Sin(hy);
            double cz = Math.Cos(hz), sz = Math.Sin(hz);
            return new Quaternion(
                (float)(cy * sx * cz + sy * cx * sz),
                (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz),
                (float)(cy * cx * cz + sy * sx * sz));
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        static float MakePositive(double degrees)
        {
            if (degrees < -0.0001) degrees += 360.0;
            else if (degrees > 360.0001) degrees -= 360.0;
            return (float)(degrees + 0.0);
        }

        public Vector3 eulerAngles
        {
            get
            {
                double n = Math.Sqrt((double)x * x + (double)y * y + (double)z * z + (double)w * w);
                if (n < 1e-20) return Vector3.zero;
                double qx = x / n, qy = y / n, qz = z / n, qw = w / n;
                double r12 = 2.0 * (qy * qz - qw * qx);
                double ex, ey, ez;
                if (r12 < 0.9999999 && r12 > -0.9999999)
                {
                    ex = Math.Asin(-r12);
                    ey = Math.Atan2(2.0 * (qx * qz + qw * qy), 1.0 - 2.0 * (qx * qx + qy * qy));
                    ez = Math.Atan2(2.0 * (qx * qy + qw * qz), 1.0 - 2.0 * (qx * qx + qz * qz));
                }
                else
                {
                    ex = r12 < 0.0 ? Math.PI / 2 : -Math.PI / 2;
                    ey = Math.Atan2(-2.0 * (qx * qz - qw * qy), 1.0 - 2.0 * (qy * qy + qz * qz));
                    ez = 0.0;
                }
                const double r2d = 180.0 / Math.PI;
                return new Vector3(MakePositive(ex * r2d), MakePositive(ey * r2d), MakePositive(ez * r2d));
            }
            set { this = Euler(value); }
        }

        static Quaternion FromBasis(Vector3 bx, Vector3 by, Vector3 bz)
        {
            float m00 = bx.x, m01 = by.x, m02 = bz.x;
            float m10 = bx.y, m11 = by.y, m12 = bz.y;
            float m20 = bx.z, m21 = by.z, m22 = bz.z;
            float trace = m00 + m11 + m22;
            Quaternion q;
            if (trace > 0f)
            {
                float s = (float)Math.Sqrt(trace + 1f) * 2f;
                q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
            }
            else if (m00 > m11 && m00 > m22)
            {
                float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
                q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
            }
            else if (m11 > m22)
            {
                float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
                q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
            }
            else
            {
                float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
                q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
            }
            return Normalize(q);
        }

        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            // A zero forward gives identity silently here; Unity also logs that the look rotation
            // viewing vector is zero.
            if (forward.sqrMagnitude < Vector3.kEpsilon * Vector3.kEpsilon) return identity;
            Vector3 bz = forward.normalized;
            Vector3 bx = Vector3.Cross(upwards, bz);
            if (bx.sqrMagnitude < 1e-12f)
            {
                Vector3 other = Math.Abs(bz.x) < 0.9f ? Vector3.right : Vector3.up;
                Vector3 up2 = Vector3.Cross(bz, other);
                bx = Vector3.Cross(up2, bz);
            }
            bx = bx.normalized;
            Vector3 by = Vector3.Cross(bz, bx);
            return FromBasis(bx, by, bz);
        }

        public void SetLookRotation(Vector3 view) { this = LookRotation(view); }
        public void SetLookRotation(Vector3 view, Vector3 up) { this = LookRotation(view, up); }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            float fm = fromDirection.magnitude, tm = toDirection.magnitude;
            if (fm < Vector3.kEpsilon || tm < Vector3.kEpsilon) return identity;
            Vector3 f = fromDirection / fm, t = toDirection / tm;
            float d = Vector3.Dot(f, t);
            if (d >= 1f - kEpsilon) return identity;
            if (d <= -1f + kEpsilon)
            {
                // Opposite directions: half turn about an axis perpendicular to f, chosen from f's smallest component.
                float ax = Math.Abs(f.x), ay = Math.Abs(f.y), az = Math.Abs(f.z);
                Vector3 pick = ax < ay ? (ax < az ? Vector3.right : Vector3.forward) : (ay < az ? Vector3.up : Vector3.forward);
                Vector3 axis = Vector3.Cross(pick, f).normalized;
                return new Quaternion(axis.x, axis.y, axis.z, 0f);
            }
            Vector3 c = Vector3.Cross(f, t);
            float s = (float)Math.Sqrt((1f + d) * 2f);
            float invs = 1f / s;
            return Normalize(new Quaternion(c.x * invs, c.y * invs, c.z * invs, s * 0.5f));
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));

        public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            if (Dot(a, b) < 0f) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            float u = 1f - t;
            return Normalize(new Quaternion(a.x * u + b.x * t, a.y * u + b.y * t, a.z * u + b.z * t, a.w * u + b.w * t));
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));

        public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            a = Normalize(a);
            b = Normalize(b);
            double dot = Dot(a, b);
            if (dot < 0.0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); dot = -dot; }
            if (dot > 0.9995) return LerpUnclamped(a, b, t);
            double theta = Math.Acos(Math.Min(dot, 1.0));
            double sinT = Math.Sin(theta);
            float wa = (float)(Math.Sin((1.0 - t) * theta) / sinT);
            float wb = (float)(Math.Sin(t * theta) / sinT);
            return Normalize(new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb));
        }

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float angle = Angle(from, to);
            if (angle == 0f) return to;
            return SlerpUnclamped(from, to, Math.Min(1f, maxDegreesDelta / angle));
        }

        public override bool Equals(object other) => other is Quaternion q && Equals(q);
        /// <summary>
        /// Compares with ==, so a NaN component makes a quaternion unequal to itself; Unity's
        /// Equals uses float.Equals, under which NaN equals NaN.
        /// </summary>
        public bool Equals(Quaternion other) => x == other.x && y == other.y && z == other.z && w == other.w;
        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);

        public override string ToString() => ToString("F1");
        public string ToString(string format) => string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2}, {3})",
            Mathf.Format(x, format, "F1"), Mathf.Format(y, format, "F1"),
            Mathf.Format(z, format, "F1"), Mathf.Format(w, format, "F1"));
    }
}

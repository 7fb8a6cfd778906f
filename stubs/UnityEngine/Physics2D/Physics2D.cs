// Stand-in for UnityEngine.Physics2D: settings, the layer collision matrix and geometric queries (raycasts, shape casts, overlaps).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        private static readonly int[] _ignoreLayers = new int[32];
        private static readonly HashSet<long> _ignorePairs = new HashSet<long>();

        static Physics2D() { PhysicsWorld2D.Ensure(); }

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;

        internal static void ResetSettings()
        {
            gravity = new Vector2(0f, -9.81f);
            queriesHitTriggers = true;
            queriesStartInColliders = true;
            Array.Clear(_ignoreLayers, 0, 32);
            _ignorePairs.Clear();
        }

        #region collision rules
        public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) throw new ArgumentOutOfRangeException("layer");
            if (ignore) { _ignoreLayers[layer1] |= 1 << layer2; _ignoreLayers[layer2] |= 1 << layer1; }
            else { _ignoreLayers[layer1] &= ~(1 << layer2); _ignoreLayers[layer2] &= ~(1 << layer1); }
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) return false;
            return (_ignoreLayers[layer1] & (1 << layer2)) != 0;
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) { IgnoreCollision(collider1, collider2, true); }
        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore)
        {
            if (collider1 == null || collider2 == null) throw new ArgumentNullException("collider");
            if (ignore) _ignorePairs.Add(PairKey(collider1, collider2)); else _ignorePairs.Remove(PairKey(collider1, collider2));
        }
        /// <summary>
        /// Internal in this stub, while Unity exposes Physics2D.GetIgnoreCollision publicly.
        /// </summary>
        internal static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2)
        {
            return collider1 != null && collider2 != null && _ignorePairs.Contains(PairKey(collider1, collider2));
        }

        private static long PairKey(Collider2D a, Collider2D b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }
        #endregion

        #region raycasts
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            List<RaycastHit2D> hits = RayHits(origin, direction, distance, layerMask, minDepth, maxDepth);
            return hits.Count > 0 ? hits[0] : new RaycastHit2D();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            return RayHits(origin, direction, distance, layerMask, minDepth, maxDepth).ToArray();
        }

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            return Fill(RayHits(origin, direction, distance, layerMask, minDepth, maxDepth), results);
        }

        private static List<RaycastHit2D> RayHits(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
        {
            var hits = new List<RaycastHit2D>();
            if (direction.sqrMagnitude < 1e-12f || distance < 0f) return hits;
            Vector2 d = direction.normalized;
            foreach (Shape2D s in Candidates(layerMask, minDepth, maxDepth))
            {
                if (s.Contains(origin))
                {
                    if (queriesStartInColliders) hits.Add(Hit(s, origin, origin, -d, 0f, distance));
                    continue;
                }
                if (!s.Raycast(origin, d, distance, out float t, out Vector2 n)) continue;
                Vector2 p = origin + d * t;
                hits.Add(Hit(s, p, p, n, t, distance));
            }
            return Sorted(hits);
        }
        #endregion

        #region shape casts
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            List<RaycastHit2D> hits = CastHits(Shape2D.Circle(origin, radius), direction, distance, layerMask, minDepth, maxDepth);
            return hits.Count > 0 ? hits[0] : new RaycastHit2D();
        }

        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            List<RaycastHit2D> hits = CastHits(Shape2D.Box(origin, size, angle), direction, distance, layerMask, minDepth, maxDepth);
            return hits.Count > 0 ? hits[0] : new RaycastHit2D();
        }

        private static List<RaycastHit2D> CastHits(Shape2D moving, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
        {
            var hits = new List<RaycastHit2D>();
            if (distance < 0f) return hits;
            bool still = direction.sqrMagnitude < 1e-12f;
            Vector2 d = still ? Vector2.zero : direction.normalized;
            foreach (Shape2D s in Candidates(layerMask, minDepth, maxDepth))
            {
                if (moving.Touch(s, 0f, out Vector2 _, out float sep, null) && sep < 0f || s.Contains(moving.center))
                {
                    if (queriesStartInColliders) hits.Add(Hit(s, moving.center, moving.center, -d, 0f, distance));
                    continue;
                }
                if (still || !moving.Cast(d, distance, s, out float t, out Vector2 n, out Vector2 p)) continue;
                hits.Add(Hit(s, p, moving.center + d * t, n, t, distance));
            }
            return Sorted(hits);
        }
        #endregion

        #region overlaps
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            // This stub returns the first overlapping collider in world order, whereas Unity
            // returns the one with the lowest Z coordinate when several overlap.
            return OverlapPointAll(point, layerMask, minDepth, maxDepth).FirstOrDefault();
        }
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            return Candidates(layerMask, minDepth, maxDepth).Where(s => s.Contains(point)).Select(s => s.collider).ToArray();
        }

        #endregion

        #region helpers
        private static IEnumerable<Shape2D> Candidates(int layerMask, float minDepth, float maxDepth)
        {
            foreach (Shape2D s in PhysicsWorld2D.ActiveShapes())
            {
                Collider2D c = s.collider;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && !queriesHitTriggers) continue;
                float z = c.transform.position.z;
                if (z < minDepth || z > maxDepth) continue;
                yield return s;
            }
        }

        private static RaycastHit2D Hit(Shape2D s, Vector2 point, Vector2 centroid, Vector2 normal, float t, float distance)
        {
            return new RaycastHit2D
            {
                _collider = s.collider, _point = point, _centroid = centroid, _normal = normal, _distance = t,
                _fraction = float.IsInfinity(distance) || distance <= 0f ? 0f : t / distance,
            };
        }

        private static List<RaycastHit2D> Sorted(List<RaycastHit2D> hits)
        {
            return hits.OrderBy(h => h._distance).ToList();
        }

        private static int Fill<T>(IList<T> found, T[] results)
        {
            int n = Math.Min(found.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = found[i];
            return n;
        }
        #endregion
    }
}

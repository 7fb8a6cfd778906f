// Stand-in for Unity's 2D physics step: integrates bodies, finds touching colliders, separates them and sends trigger/collision messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class PhysicsWorld2D
    {
        internal const float ContactOffset = 0.01f;

        private sealed class Pair
        {
            internal Collider2D a, b;
            internal Rigidbody2D rbA, rbB;
            internal bool trigger;
            internal Vector2 relativeVelocity;
        }

        private sealed class Touching
        {
            internal Shape2D a, b;
            internal bool trigger;
            internal Vector2 normal;
            internal float separation;
            internal Vector2[] points;
            internal Vector2 relativeVelocity;
        }

        private static readonly List<Collider2D> _colliders = new List<Collider2D>();
        private static readonly List<Rigidbody2D> _bodies = new List<Rigidbody2D>();
        private static readonly Dictionary<long, Pair> _pairs = new Dictionary<long, Pair>();

        static PhysicsWorld2D()
        {
            PlayerLoop.fixedStep += Step;
            PlayerLoop.reset += Clear;
        }

        internal static void Ensure() { }

        internal static void Register(Collider2D c) { _colliders.Add(c); }
        internal static void Register(Rigidbody2D rb) { _bodies.Add(rb); }

        private static void Clear()
        {
            _colliders.Clear(); _bodies.Clear(); _pairs.Clear();
            Physics2D.ResetSettings();
        }

        private static void Sweep()
        {
            _colliders.RemoveAll(c => !Object.Alive(c));
            _bodies.RemoveAll(b => !Object.Alive(b));
        }

        // The shapes that take part now: enabled colliders on live objects whose body (if any) is simulated.
        internal static List<Shape2D> ActiveShapes()
        {
            Sweep();
            var list = new List<Shape2D>();
            foreach (Collider2D c in _colliders.ToArray())
            {
                if (!c.enabled || c.gameObject == null || !c.gameObject.IsLive) continue;
                Rigidbody2D rb = c.attachedRigidbody;
                if (rb != null && !rb.simulated) continue;
                Shape2D s = c.WorldShape();
                if (!s.isCircle && s.verts.Length < 3) continue;
                s.body = rb;
                list.Add(s);
            }
            return list;
        }

        private static long Key(Collider2D a, Collider2D b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }

        internal static bool LayersCollide(GameObject a, GameObject b)
        {
            return !Physics2D.GetIgnoreLayerCollision(a.layer, b.layer);
        }

        private static Vector2 VelocityOf(Rigidbody2D rb) { return rb == null ? Vector2.zero : rb._stepVelocity; }
        private static Vector2 Velocity(Rigidbody2D rb) { return rb == null ? Vector2.zero : rb.IsDynamic ? rb.velocity : rb._stepVelocity; }

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            Sweep();
            foreach (Rigidbody2D rb in _bodies.ToArray())
                if (rb.IsLive) rb.Integrate(dt, Physics2D.gravity);

            List<Shape2D> shapes = ActiveShapes();
            shapes.Sort((p, q) => p.min.x.CompareTo(q.min.x));
            var touching = new List<Touching>();
            var points = new List<Vector2>();
            for (int i = 0; i < shapes.Count; i++)
            {
                Shape2D a = shapes[i];
                for (int j = i + 1; j < shapes.Count; j++)
                {
                    Shape2D b = shapes[j];
                    if (b.min.x > a.max.x + ContactOffset) break;
                    if (!a.AabbOverlaps(b, ContactOffset)) continue;
                    if (a.body != null && a.body == b.body) continue;
                    bool trigger = a.collider.isTrigger || b.collider.isTrigger;
                    if (trigger ? a.body == null && b.body == null
                                : !(a.body != null && a.body.IsDynamic || b.body != null && b.body.IsDynamic)) continue;
                    if (!LayersCollide(a.collider.gameObject, b.collider.gameObject)) continue;
                    if (Physics2D.GetIgnoreCollision(a.collider, b.collider)) continue;
                    if (!a.Touch(b, trigger ? 0f : ContactOffset, out Vector2 n, out float sep, points)) continue;
                    touching.Add(new Touching
                    {
                        a = a, b = b, trigger = trigger, normal = n, separation = sep, points = points.ToArray(),
                        relativeVelocity = VelocityOf(b.body) - VelocityOf(a.body),
                    });
                }
            }

            foreach (Touching t in touching) if (!t.trigger) Resolve(t);
            SendMessages(touching);
        }

        // Plain contact response: push dynamic bodies apart and take away the velocity that drives them together.
        private static void Resolve(Touching t)
        {
            Rigidbody2D ra = t.a.body, rb = t.b.body;
            float ia = ra != null ? ra.InverseMass : 0f, ib = rb != null ? rb.InverseMass : 0f;
            if (ia + ib <= 0f) return;
            if (ra != null && ra.IsDynamic && ra.IsSleeping() && rb != null && !rb.IsSleeping()) ra.WakeUp();
            if (rb != null && rb.IsDynamic && rb.IsSleeping() && ra != null && !ra.IsSleeping()) rb.WakeUp();
            // Contacts here only push along the normal, with no friction, no bounce and no
            // turning; Unity's solver also applies friction and bounciness from the physics
            // materials and gives bodies angular impulses at the contact points.
            Vector2 n = t.normal;
            if (t.separation < 0f)
            {
                float depth = -t.separation;
                if (ia > 0f) ra.Separate(-n * depth * ia / (ia + ib));
                if (ib > 0f) rb.Separate(n * depth * ib / (ia + ib));
            }
            Vector2 va = Velocity(ra), vb = Velocity(rb);
            float approach = Vector2.Dot(va - vb, n);
            if (approach <= 0f) return;
            float j = approach / (ia + ib);
            if (ia > 0f) ra.RemoveVelocityAlong(n, j * ia);
            if (ib > 0f) rb.RemoveVelocityAlong(-n, j * ib);
        }

        private static void SendMessages(List<Touching> touching)
        {
            var now = new Dictionary<long, Touching>();
            foreach (Touching t in touching) now[Key(t.a.collider, t.b.collider)] = t;
            var calls = new List<Action>();

            foreach (var kv in _pairs.ToArray())
            {
                if (now.TryGetValue(kv.Key, out Touching t) && t.trigger == kv.Value.trigger) continue;
                Pair p = kv.Value;
                _pairs.Remove(kv.Key);
                if (p.trigger)
                {
                    calls.Add(() => Send(p.a, p.rbA, "OnTriggerExit2D", p.b));
                    calls.Add(() => Send(p.b, p.rbB, "OnTriggerExit2D", p.a));
                }
                else
                {
                    calls.Add(() => Send(p.a, p.rbA, "OnCollisionExit2D", MakeCollision(p.a, p.rbA, p.b, p.rbB, p.relativeVelocity, null, 0f, Vector2.zero)));
                    calls.Add(() => Send(p.b, p.rbB, "OnCollisionExit2D", MakeCollision(p.b, p.rbB, p.a, p.rbA, -p.relativeVelocity, null, 0f, Vector2.zero)));
                }
            }

            foreach (var kv in now)
            {
                Touching t = kv.Value;
                bool entered = !_pairs.TryGetValue(kv.Key, out Pair p);
                if (entered) { p = new Pair(); _pairs[kv.Key] = p; }
                p.a = t.a.collider; p.b = t.b.collider; p.rbA = t.a.body; p.rbB = t.b.body;
                p.trigger = t.trigger; p.relativeVelocity = t.relativeVelocity;
                if (t.trigger)
                {
                    string msg = entered ? "OnTriggerEnter2D" : "OnTriggerStay2D";
                    calls.Add(() => Send(t.a.collider, t.a.body, msg, t.b.collider));
                    calls.Add(() => Send(t.b.collider, t.b.body, msg, t.a.collider));
                }
                else
                {
                    string msg = entered ? "OnCollisionEnter2D" : "OnCollisionStay2D";
                    calls.Add(() => Send(t.a.collider, t.a.body, msg, MakeCollision(t.a.collider, t.a.body, t.b.collider, t.b.body, t.relativeVelocity, t.points, t.separation, -t.normal)));
                    calls.Add(() => Send(t.b.collider, t.b.body, msg, MakeCollision(t.b.collider, t.b.body, t.a.collider, t.a.body, -t.relativeVelocity, t.points, t.separation, t.normal)));
                }
            }
            foreach (Action call in calls) call();
        }

        // The receiver's view: its own collider is otherCollider, the contact normal points at the receiver.
        private static Collision2D MakeCollision(Collider2D self, Rigidbody2D selfBody, Collider2D other, Rigidbody2D otherBody,
            Vector2 relativeVelocity, Vector2[] points, float separation, Vector2 normal)
        {
            var c = new Collision2D
            {
                _collider = other, _otherCollider = self, _rigidbody = otherBody, _otherRigidbody = selfBody, _relativeVelocity = relativeVelocity,
            };
            if (points != null)
            {
                c._contacts = new ContactPoint2D[points.Length];
                for (int i = 0; i < points.Length; i++)
                    c._contacts[i] = new ContactPoint2D
                    {
                        _point = points[i], _normal = normal, _separation = separation,
                        _collider = other, _otherCollider = self,
                    };
            }
            return c;
        }

        // Unity sends to every script on the collider's object, and on the body's object when the body sits on a parent.
        private static void Send(Collider2D self, Rigidbody2D body, string message, object arg)
        {
            GameObject go = self.gameObject;
            if (Object.Alive(go) && go.IsLive) SendToObject(go, message, arg);
            if (Object.Alive(body) && body.gameObject != go && body.gameObject.IsLive) SendToObject(body.gameObject, message, arg);
        }

        private static void SendToObject(GameObject go, string message, object arg)
        {
            foreach (Component c in go._components.ToArray())
                if (c is MonoBehaviour && !c._destroyed && go.IsLive) Messages.Call(c, message, arg);
        }
    }
}

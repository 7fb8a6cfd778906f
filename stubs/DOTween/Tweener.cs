// Stand-in for DOTween's Tweener: animates one value from the start it reads when it starts to an end value (plus the tweeners behind the shortcuts).
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tweener : Tween
    {
        internal Tweener(object target, float duration)
        {
            this.target = target;
            this.duration = duration > 0f ? duration : 0f;
        }

        internal bool TargetGone { get { return target is UnityEngine.Object o && !UnityEngine.Object.Alive(o); } }

        internal override bool Startup()
        {
            if (TargetGone) return false;
            OnStartup();
            return true;
        }

        protected abstract void OnStartup();
        // k: eased progress (0 at the start value, 1 at the end value; more for incremental loops).
        protected abstract void Apply(float k);

        internal override void RenderLoop(double loopPosition, UpdateMode mode, bool sequenceCallbacks)
        {
            float x = duration > 0f ? (float)Math.Min(1.0, Math.Max(0.0, loopPosition / duration)) : (isComplete ? 1f : 0f);
            int loop = duration > 0f ? completedLoops : 0;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) x = 1f - x;
            float k = EaseManager.Evaluate(this, x);
            if (loopType == LoopType.Incremental) k += loop;
            if (TargetGone)
            {
                Root().DoKill();
                return;
            }
            try { Apply(k); }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: a tween's target or setter failed and the tween was killed: " + e.Message);
                Root().DoKill();
            }
        }
    }

    // A value read by a getter and written by a setter (DOTween.To and most shortcuts).
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly Func<T, T, float, T> _lerp;
        private readonly Func<T, T, T> _add;
        private readonly Func<T, T> _snap;
        private T _start, _end;

        internal ValueTweener(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T> snap) : base(target, duration)
        {
            _getter = getter;
            _setter = setter;
            _end = endValue;
            _lerp = lerp;
            _add = add;
            _snap = snap;
        }

        protected override void OnStartup()
        {
            _start = _getter();
            if (isRelative) _end = _add(_start, _end);
        }

        protected override void Apply(float k)
        {
            T v = _lerp(_start, _end, k);
            if (_snap != null) v = _snap(v);
            _setter(v);
        }
    }

    // Rotations, punches, shakes and blendable colours: start and apply written by the shortcut.
    internal sealed class CustomTweener : Tweener
    {
        private readonly Action<Tweener> _startup;
        private readonly Action<float> _apply;

        internal CustomTweener(object target, float duration, Action<Tweener> startup, Action<float> apply) : base(target, duration)
        {
            _startup = startup;
            _apply = apply;
        }

        protected override void OnStartup() { _startup(this); }
        protected override void Apply(float k) { _apply(k); }
    }

    internal static class Tweeners
    {
        private static float Round(float v) { return (float)Math.Round(v); }

        internal static Tweener Float(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration, bool snapping = false)
        {
            return new ValueTweener<float>(target, getter, setter, endValue, duration, (a, b, k) => a + (b - a) * k, (a, b) => a + b,
                snapping ? Round : (Func<float, float>)null);
        }

        internal static Tweener Double(object target, DOGetter<double> getter, DOSetter<double> setter, double endValue, float duration)
        {
            return new ValueTweener<double>(target, getter, setter, endValue, duration, (a, b, k) => a + (b - a) * k, (a, b) => a + b, null);
        }

        internal static Tweener Int(object target, DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return new ValueTweener<int>(target, getter, setter, endValue, duration, (a, b, k) => (int)Math.Round(a + (b - a) * (double)k), (a, b) => a + b, null);
        }

        internal static Tweener Vec2(object target, DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration, bool snapping = false)
        {
            return new ValueTweener<Vector2>(target, getter, setter, endValue, duration, Vector2.LerpUnclamped, (a, b) => a + b,
                snapping ? v => new Vector2(Round(v.x), Round(v.y)) : (Func<Vector2, Vector2>)null);
        }

        internal static Tweener Vec3(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, bool snapping = false)
        {
            return new ValueTweener<Vector3>(target, getter, setter, endValue, duration, Vector3.LerpUnclamped, (a, b) => a + b,
                snapping ? v => new Vector3(Round(v.x), Round(v.y), Round(v.z)) : (Func<Vector3, Vector3>)null);
        }

        internal static Tweener Col(object target, DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return new ValueTweener<Color>(target, getter, setter, endValue, duration, Color.LerpUnclamped, (a, b) => a + b, null);
        }

        // Only the alpha channel moves; the other channels stay whatever they are at each update.
        internal static Tweener Alpha(object target, Func<Color> getter, Action<Color> setter, float endValue, float duration)
        {
            return Float(target, () => getter().a, a => { Color c = getter(); c.a = a; setter(c); }, endValue, duration);
        }

        // Adds its change to the colour each update, so that several blendable tweens on one target combine.
        internal static Tweener BlendableColor(object target, Func<Color> getter, Action<Color> setter, Color endValue, float duration)
        {
            Color change = default(Color), applied = default(Color);
            return new CustomTweener(target, duration,
                t => { applied = new Color(0f, 0f, 0f, 0f); change = t.isRelative ? endValue : endValue - getter(); },
                k => { Color v = change * k; setter(getter() + (v - applied)); applied = v; });
        }

        internal static Tweener Rotation(object target, Func<Quaternion> getter, Action<Quaternion> setter, Vector3 endValue, float duration, RotateMode mode)
        {
            Quaternion start = Quaternion.identity;
            Vector3 startEuler = default(Vector3), change = default(Vector3);
            return new CustomTweener(target, duration, t =>
            {
                start = getter();
                startEuler = start.eulerAngles;
                switch (mode)
                {
                    case RotateMode.Fast:
                        Vector3 end = t.isRelative ? startEuler + endValue : endValue;
                        change = new Vector3(Mathf.DeltaAngle(startEuler.x, end.x), Mathf.DeltaAngle(startEuler.y, end.y), Mathf.DeltaAngle(startEuler.z, end.z));
                        break;
                    case RotateMode.FastBeyond360: change = t.isRelative ? endValue : endValue - startEuler; break;
                    default: change = endValue; break;
                }
            }, k =>
            {
                Vector3 d = change * k;
                switch (mode)
                {
                    case RotateMode.WorldAxisAdd: setter(Quaternion.Euler(d) * start); break;
                    case RotateMode.LocalAxisAdd: setter(start * Quaternion.Euler(d)); break;
                    default: setter(Quaternion.Euler(startEuler + d)); break;
                }
            });
        }

        // A path of offsets from the start value, walked in equal steps; it begins and ends at zero offset.
        internal static Tweener Offsets(object target, float duration, Vector3[] points, Action capture, Action<Vector3> apply)
        {
            return new CustomTweener(target, duration, t => capture(), k =>
            {
                float f = Mathf.Clamp01(k) * (points.Length - 1);
                int i = Math.Min((int)f, points.Length - 2);
                apply(Vector3.LerpUnclamped(points[i], points[i + 1], f - i));
            });
        }

        internal static Vector3[] PunchPoints(Vector3 punch, float duration, int vibrato, float elasticity)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            elasticity = Mathf.Clamp01(elasticity);
            var points = new Vector3[n + 1];
            for (int i = 1; i < n; i++)
            {
                float decay = (n - i) / (float)n;
                points[i] = punch * decay * (i % 2 == 1 ? 1f : -elasticity);
            }
            return points;
        }

        /// <summary>
        /// In this stub, randomness only shrinks each axis of a shake point by up to randomness/180
        /// of its strength, and the signs simply alternate. DOTween instead turns each shake's
        /// direction by a random angle of up to randomness degrees.
        /// </summary>
        internal static Vector3[] ShakePoints(Vector3 strength, float duration, int vibrato, float randomness, bool fadeOut)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            float spread = Mathf.Clamp(randomness, 0f, 180f) / 180f;
            // Random values come from TweenManager.random, whereas DOTween draws from
            // UnityEngine.Random. Seeding UnityEngine.Random therefore does not repeat a shake
            // made by this stub.
            System.Random rng = TweenManager.random;
            var sign = new Vector3(rng.Next(2) == 0 ? 1f : -1f, rng.Next(2) == 0 ? 1f : -1f, rng.Next(2) == 0 ? 1f : -1f);
            var points = new Vector3[n + 1];
            for (int i = 1; i < n; i++)
            {
                float decay = fadeOut ? (n - i) / (float)n : 1f;
                var size = new Vector3(1f - spread * (float)rng.NextDouble(), 1f - spread * (float)rng.NextDouble(), 1f - spread * (float)rng.NextDouble());
                points[i] = Vector3.Scale(strength, Vector3.Scale(sign, size)) * decay;
                sign = -sign;
            }
            return points;
        }
    }
}

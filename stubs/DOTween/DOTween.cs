// Stand-in for DOTween's DOTween and DOVirtual classes and its tween manager (tweens advance with the stand-in's player loop).
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    // Runs the live tweens in the player loop's update, late update and fixed step passes.
    internal static class TweenManager
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        internal static System.Random random = new System.Random(0x7ee1);

        static TweenManager()
        {
            PlayerLoop.update += () => Update(UpdateType.Normal, Time.deltaTime, Time.unscaledDeltaTime);
            PlayerLoop.lateUpdate += () => Update(UpdateType.Late, Time.deltaTime, Time.unscaledDeltaTime);
            PlayerLoop.fixedStep += () => Update(UpdateType.Fixed, Time.fixedDeltaTime, Time.fixedUnscaledDeltaTime);
            PlayerLoop.reset += Clear;
        }

        internal static void Hook() { }

        internal static void Add(Tween t) { _tweens.Add(t); }
        internal static void Remove(Tween t) { _tweens.Remove(t); }

        // Top-level tweens and everything nested in them.
        internal static List<Tween> All()
        {
            var all = new List<Tween>();
            foreach (Tween t in _tweens)
            {
                all.Add(t);
                if (t is Sequence s) s.CollectNested(all);
            }
            return all;
        }

        internal static Tween[] TopLevel() { return _tweens.ToArray(); }

        private static void Update(UpdateType type, float deltaTime, float unscaledDeltaTime)
        {
            if (_tweens.Count == 0) return;
            int frame = Time.frameCount;
            foreach (Tween t in _tweens.ToArray())
            {
                if (!t.active || t.parent != null || t.updateType != type || t.createdFrame == frame) continue;
                if (t.target is Object o && !Object.Alive(o))
                {
                    t.DoKill();
                    continue;
                }
                if (t.isPlaying) t.Update(t.isIndependentUpdate ? unscaledDeltaTime : deltaTime);
            }
        }

        private static void Clear()
        {
            foreach (Tween t in _tweens) t.active = t.isPlaying = false;
            _tweens.Clear();
            random = new System.Random(0x7ee1);
            DOTween.ResetDefaults();
        }
    }

    public static class DOTween
    {
        public static Ease defaultEaseType;
        public static float defaultEaseOvershootOrAmplitude, defaultEasePeriod;
        public static bool defaultAutoKill, defaultTimeScaleIndependent;
        public static LoopType defaultLoopType;
        public static UpdateType defaultUpdateType;

        static DOTween()
        {
            ResetDefaults();
            TweenManager.Hook();
        }

        internal static void ResetDefaults()
        {
            defaultEaseType = Ease.OutQuad;
            defaultEaseOvershootOrAmplitude = 1.70158f;
            defaultEasePeriod = 0f;
            defaultAutoKill = true;
            defaultTimeScaleIndependent = false;
            defaultLoopType = LoopType.Restart;
            defaultUpdateType = UpdateType.Normal;
        }

        public static Sequence Sequence() { return new Sequence(); }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweeners.Float(null, getter, setter, endValue, duration);
        }

        public static Tweener To(DOGetter<double> getter, DOSetter<double> setter, double endValue, float duration)
        {
            return Tweeners.Double(null, getter, setter, endValue, duration);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Tweeners.Int(null, getter, setter, endValue, duration);
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Tweeners.Vec2(null, getter, setter, endValue, duration);
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Tweeners.Vec3(null, getter, setter, endValue, duration);
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Tweeners.Col(null, getter, setter, endValue, duration);
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            foreach (Tween t in TweenManager.All())
                if (t.active && t.Matches(targetOrId) && (!alsoCheckIfIsPlaying || t.IsPlaying())) return true;
            return false;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in TweenManager.TopLevel())
                if (t.active && t.Matches(targetOrId)) { t.Kill(complete); n++; }
            return n;
        }

        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            int n = 0;
            foreach (Tween t in TweenManager.TopLevel())
                if (t.active && !t.isComplete && t.loops >= 0 && t.Matches(targetOrId)) { t.DoComplete(withCallbacks); n++; }
            return n;
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return DOTween.Sequence().AppendInterval(delay).OnStepComplete(callback).SetUpdate(UpdateType.Normal, ignoreTimeScale);
        }
    }
}

// Stand-in for DOTween's TweenSettingsExtensions: the fluent settings and callbacks of a tween, and building a Sequence.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        private static bool Settable(Tween t) { return t != null && t.active; }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            if (Settable(t)) t.id = id;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (Settable(t) && t.parent == null) t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (Settable(t) && t.parent == null)
            {
                t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
                t.loopType = loopType;
            }
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (Settable(t))
            {
                t.easeType = ease;
                t.easeCurve = null;
            }
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            if (Settable(t))
            {
                t.easeType = ease;
                t.easeCurve = null;
                t.easeOvershootOrAmplitude = overshoot;
            }
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            if (Settable(t))
            {
                t.easeType = ease;
                t.easeCurve = null;
                t.easeOvershootOrAmplitude = amplitude;
                t.easePeriod = period;
            }
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            // DOTween also switches easeType to its internal custom ease here; this stub leaves
            // easeType as it was, and the curve takes effect only because EaseManager checks
            // easeCurve first.
            if (Settable(t) && animCurve != null) t.easeCurve = animCurve;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (Settable(t) && t.parent == null && !t.playedOnce)
            {
                t.delay = delay > 0f ? delay : 0f;
                t.elapsedDelay = 0;
                t.delayComplete = t.delay <= 0f;
            }
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween { return SetRelative(t, true); }

        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
        {
            if (Settable(t) && !t.startupDone) t.isRelative = isRelative;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            return SetUpdate(t, DOTween.defaultUpdateType, isIndependentUpdate);
        }

        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            if (Settable(t))
            {
                t.updateType = updateType;
                t.isIndependentUpdate = isIndependentUpdate;
            }
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (Settable(t)) t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (Settable(t)) t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { if (Settable(t)) t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (Settable(t)) t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (Settable(t)) t.onKill = action; return t; }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (Settable(s)) s.Add(s.duration, t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            if (Settable(s)) s.Add(s.LastInsert, t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (Settable(s)) s.Add(atPosition > 0f ? atPosition : 0f, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (Settable(s) && interval > 0f) s.AddInterval(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (Settable(s) && callback != null) s.AddCallback(s.duration, callback);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            if (Settable(s) && callback != null) s.AddCallback(atPosition > 0f ? atPosition : 0f, callback);
            return s;
        }
    }
}

// Stand-in for DOTween's TweenExtensions: controlling and querying a tween (Kill, Complete, Play, Pause, IsPlaying, Duration...).
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.parent != null) return;
            if (complete) t.DoComplete(false);
            t.DoKill();
        }

        public static void Complete(this Tween t) { Complete(t, false); }

        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (t != null) t.DoComplete(withCallbacks);
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null) t.DoPlay();
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null) t.DoPause();
            return t;
        }

        public static bool IsActive(this Tween t) { return t != null && t.active; }

        public static bool IsPlaying(this Tween t)
        {
            if (t == null || !t.active) return false;
            return t.parent == null ? t.isPlaying : !t.isComplete && t.Root().isPlaying;
        }

        public static bool IsComplete(this Tween t) { return t != null && t.active && t.isComplete; }

        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active) return 0f;
            if (!includeLoops) return t.duration;
            return t.loops < 0 ? float.PositiveInfinity : t.duration * t.loops;
        }

        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active) return 0f;
            if (includeLoops)
            {
                if (t.loops < 0) return 0f;
                double full = t.FullDuration;
                return full > 0 ? (float)(t.position / full) : (t.isComplete ? 1f : 0f);
            }
            return t.duration > 0f ? t.LoopElapsed() / t.duration : (t.isComplete ? 1f : 0f);
        }
    }
}

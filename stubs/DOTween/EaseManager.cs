// Stand-in for DOTween's easing functions (Penner's equations on normalized time, elastic amplitude/period, back overshoot, AnimationCurve eases).
using System;
using UnityEngine;

namespace DG.Tweening
{
    internal static class EaseManager
    {
        private const float HalfPi = (float)(Math.PI / 2), Pi = (float)Math.PI, TwoPi = (float)(Math.PI * 2);

        /// <summary>
        /// Works on normalized time from 0 to 1, whereas DOTween's EaseManager.Evaluate takes
        /// elapsed time and duration and divides them itself.
        /// </summary>
        internal static float Evaluate(Tween t, float x)
        {
            if (t.easeCurve != null) return EvaluateCurve(t.easeCurve, x);
            return Evaluate(t.easeType, x, t.easeOvershootOrAmplitude, t.easePeriod);
        }

        private static float EvaluateCurve(AnimationCurve curve, float x)
        {
            // An empty curve gives back x here; DOTween reads the last key without this check,
            // which fails on an empty curve.
            if (curve.length == 0) return x;
            float last = curve[curve.length - 1].time;
            return curve.Evaluate(x * last);
        }

        internal static float Evaluate(Ease ease, float x, float overshootOrAmplitude, float period)
        {
            float s = overshootOrAmplitude;
            switch (ease)
            {
                case Ease.Linear: return x;
                case Ease.InSine: return 1f - (float)Math.Cos(x * HalfPi);
                case Ease.OutSine: return (float)Math.Sin(x * HalfPi);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Pi * x) - 1f);
                case Ease.InQuad: return x * x;
                case Ease.Unset:
                case Ease.OutQuad: return -x * (x - 2f);
                case Ease.InOutQuad: return x < 0.5f ? 2f * x * x : -2f * x * x + 4f * x - 1f;
                case Ease.InCubic: return x * x * x;
                case Ease.OutCubic: x -= 1f; return x * x * x + 1f;
                case Ease.InOutCubic: if (x < 0.5f) return 4f * x * x * x; x -= 1f; return 4f * x * x * x + 1f;
                case Ease.InQuart: return x * x * x * x;
                case Ease.OutQuart: x -= 1f; return 1f - x * x * x * x;
                case Ease.InOutQuart: if (x < 0.5f) return 8f * x * x * x * x; x -= 1f; return 1f - 8f * x * x * x * x;
                case Ease.InQuint: return x * x * x * x * x;
                case Ease.OutQuint: x -= 1f; return x * x * x * x * x + 1f;
                case Ease.InOutQuint: if (x < 0.5f) return 16f * x * x * x * x * x; x -= 1f; return 16f * x * x * x * x * x + 1f;
                case Ease.InExpo: return x <= 0f ? 0f : (float)Math.Pow(2, 10 * (x - 1f));
                case Ease.OutExpo: return x >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * x);
                case Ease.InOutExpo:
                    if (x <= 0f) return 0f;
                    if (x >= 1f) return 1f;
                    return x < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * x - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * x + 10);
                case Ease.InCirc: return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - x * x));
                case Ease.OutCirc: x -= 1f; return (float)Math.Sqrt(Math.Max(0f, 1f - x * x));
                case Ease.InOutCirc:
                    if (x < 0.5f) return 0.5f * (1f - (float)Math.Sqrt(Math.Max(0f, 1f - 4f * x * x)));
                    x = 2f * x - 2f;
                    return 0.5f * ((float)Math.Sqrt(Math.Max(0f, 1f - x * x)) + 1f);
                case Ease.InElastic: return InElastic(x, s, period > 0f ? period : 0.3f);
                case Ease.OutElastic: return OutElastic(x, s, period > 0f ? period : 0.3f);
                case Ease.InOutElastic:
                    {
                        float p = period > 0f ? period : 0.45f;
                        return x < 0.5f ? 0.5f * InElastic(2f * x, s, p) : 0.5f * OutElastic(2f * x - 1f, s, p) + 0.5f;
                    }
                case Ease.InBack: return x * x * ((s + 1f) * x - s);
                case Ease.OutBack: x -= 1f; return x * x * ((s + 1f) * x + s) + 1f;
                case Ease.InOutBack:
                    {
                        float k = s * 1.525f;
                        if (x < 0.5f) { float y = 2f * x; return 0.5f * y * y * ((k + 1f) * y - k); }
                        float z = 2f * x - 2f;
                        return 0.5f * (z * z * ((k + 1f) * z + k) + 2f);
                    }
                case Ease.InBounce: return 1f - OutBounce(1f - x);
                case Ease.OutBounce: return OutBounce(x);
                case Ease.InOutBounce: return x < 0.5f ? 0.5f * (1f - OutBounce(1f - 2f * x)) : 0.5f * OutBounce(2f * x - 1f) + 0.5f;
                default: return -x * (x - 2f);
            }
        }

        private static float InElastic(float x, float amplitude, float period)
        {
            if (x <= 0f) return 0f;
            if (x >= 1f) return 1f;
            float a = amplitude, shift;
            if (a < 1f) { a = 1f; shift = period / 4f; }
            else shift = period / TwoPi * (float)Math.Asin(1f / a);
            x -= 1f;
            return -(a * (float)Math.Pow(2, 10 * x) * (float)Math.Sin((x - shift) * TwoPi / period));
        }

        private static float OutElastic(float x, float amplitude, float period)
        {
            if (x <= 0f) return 0f;
            if (x >= 1f) return 1f;
            float a = amplitude, shift;
            if (a < 1f) { a = 1f; shift = period / 4f; }
            else shift = period / TwoPi * (float)Math.Asin(1f / a);
            return a * (float)Math.Pow(2, -10 * x) * (float)Math.Sin((x - shift) * TwoPi / period) + 1f;
        }

        private static float OutBounce(float x)
        {
            if (x < 1f / 2.75f) return 7.5625f * x * x;
            if (x < 2f / 2.75f) { x -= 1.5f / 2.75f; return 7.5625f * x * x + 0.75f; }
            if (x < 2.5f / 2.75f) { x -= 2.25f / 2.75f; return 7.5625f * x * x + 0.9375f; }
            x -= 2.625f / 2.75f;
            return 7.5625f * x * x + 0.984375f;
        }
    }
}

// Stand-in for UnityEngine's AnimationCurve, Keyframe and WrapMode (math only).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1,
    }

    /// <summary>
    /// Unity's Keyframe also has inWeight, outWeight and weightedMode; this stub has none, so
    /// Evaluate ignores weights and uses plain cubic Hermite segments.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        [SerializeField] private float m_Time;
        [SerializeField] private float m_Value;
        [SerializeField] private float m_InTangent;
        [SerializeField] private float m_OutTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
        }

        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] m_Curve = new Keyframe[0];
        /// <summary>
        /// No property sets these, unlike Unity's preWrapMode and postWrapMode, so Evaluate clamps
        /// outside the keys unless serialized data sets another mode.
        /// </summary>
        [SerializeField] private WrapMode m_PreInfinity = WrapMode.ClampForever;
        [SerializeField] private WrapMode m_PostInfinity = WrapMode.ClampForever;

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => (Keyframe[])m_Curve.Clone();
            set
            {
                var list = new List<Keyframe>(value ?? new Keyframe[0]);
                // stable sort by time
                var sorted = new List<Keyframe>(list.Count);
                foreach (var k in list)
                {
                    int i = sorted.Count;
                    while (i > 0 && sorted[i - 1].time > k.time) i--;
                    sorted.Insert(i, k);
                }
                m_Curve = sorted.ToArray();
            }
        }

        public int length => m_Curve.Length;
        public Keyframe this[int index] => m_Curve[index];

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);

        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index >= 0) SmoothTangentAt(index);
            return index;
        }

        public int AddKey(Keyframe key)
        {
            for (int i = 0; i < m_Curve.Length; i++)
                if (m_Curve[i].time == key.time) return -1;
            int at = 0;
            while (at < m_Curve.Length && m_Curve[at].time < key.time) at++;
            var list = new List<Keyframe>(m_Curve);
            list.Insert(at, key);
            m_Curve = list.ToArray();
            return at;
        }

        void SmoothTangentAt(int index)
        {
            int n = m_Curve.Length;
            if (n < 2) return;
            Keyframe prev = m_Curve[Math.Max(0, index - 1)], next = m_Curve[Math.Min(n - 1, index + 1)];
            float dt = next.time - prev.time;
            float slope = dt != 0f ? (next.value - prev.value) / dt : 0f;
            Keyframe k = m_Curve[index];
            k.inTangent = slope;
            k.outTangent = slope;
            m_Curve[index] = k;
        }

        static float WrapTime(float t, float start, float end, WrapMode mode)
        {
            float duration = end - start;
            switch (mode)
            {
                case WrapMode.Loop: return duration > 0f ? start + Mathf.Repeat(t - start, duration) : start;
                case WrapMode.PingPong: return duration > 0f ? start + Mathf.PingPong(t - start, duration) : start;
                default: return Mathf.Clamp(t, start, end);
            }
        }

        public float Evaluate(float time)
        {
            int n = m_Curve.Length;
            if (n == 0) return 0f;
            if (n == 1) return m_Curve[0].value;
            float start = m_Curve[0].time, end = m_Curve[n - 1].time;
            if (time < start) time = WrapTime(time, start, end, m_PreInfinity);
            else if (time > end) time = WrapTime(time, start, end, m_PostInfinity);
            if (time <= start) return m_Curve[0].value;
            if (time >= end) return m_Curve[n - 1].value;

            int i = 0;
            while (i < n - 2 && time >= m_Curve[i + 1].time) i++;
            Keyframe k0 = m_Curve[i], k1 = m_Curve[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;

            float s = (time - k0.time) / dt;
            float s2 = s * s, s3 = s2 * s;
            float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
            return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * m0
                 + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * m1;
        }
    }
}

// Stand-in for Unity's coroutine scheduler, yield instructions and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;
        public WaitForSecondsRealtime(float time) { _until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < _until; } }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return !_predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return _predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal object waitingOn;
        internal int frameSet;
        internal float resumeAt;
    }

    internal static class Coroutines
    {
        internal enum Phase { Update, Fixed, EndOfFrame }
        private static readonly List<Coroutine> _all = new List<Coroutine>();

        internal static void Clear() { _all.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            // A null routine gives null in this stub, unlike Unity's StartCoroutine, which throws
            // a NullReferenceException.
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            _all.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in _all.ToArray())
                if (c.owner == (object)owner && which(c)) { c.done = true; _all.Remove(c); }
        }

        private static void Step(Coroutine c)
        {
            if (c.done) return;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (c.done) return;
            if (!more) { Finish(c); return; }
            object y = c.routine.Current;
            c.waitingOn = y;
            c.frameSet = Time.frameCount;
            if (y is WaitForSeconds w) c.resumeAt = Time.time + w.m_Seconds;
            else if (y is IEnumerator e && !(y is CustomYieldInstruction))
            {
                Coroutine nested = new Coroutine { owner = c.owner, routine = e };
                c.waitingOn = nested;
                _all.Add(nested);
                Step(nested);
            }
            else if (y is Coroutine other && other.done) c.waitingOn = null;
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            _all.Remove(c);
            foreach (Coroutine parent in _all.ToArray())
                if (parent.waitingOn == c) Step(parent);
        }

        internal static void Tick(Phase phase)
        {
            foreach (Coroutine c in _all.ToArray())
            {
                if (c.done) continue;
                if (!Object.Alive(c.owner) || !c.owner.gameObject.activeInHierarchy) { c.done = true; _all.Remove(c); continue; }
                object y = c.waitingOn;
                bool resume;
                switch (phase)
                {
                    case Phase.Fixed: resume = y is WaitForFixedUpdate; break;
                    case Phase.EndOfFrame: resume = y is WaitForEndOfFrame; break;
                    default:
                        if (y is WaitForFixedUpdate || y is WaitForEndOfFrame || y is Coroutine) resume = false;
                        else if (y is WaitForSeconds) resume = Time.time >= c.resumeAt;
                        else if (y is CustomYieldInstruction cy) resume = !cy.keepWaiting;
                        else if (y is AsyncOperation op) resume = op.isDone;
                        else resume = c.frameSet < Time.frameCount;
                        break;
                }
                if (resume) Step(c);
            }
        }
    }

    internal static class Invokes
    {
        private class Entry { public MonoBehaviour owner; public string name; public float at; public float repeat; }
        private static readonly List<Entry> _all = new List<Entry>();

        internal static void Clear() { _all.Clear(); }
        internal static void Add(MonoBehaviour owner, string name, float time, float repeat)
        {
            _all.Add(new Entry { owner = owner, name = name, at = Time.time + time, repeat = repeat });
        }
        internal static void Cancel(MonoBehaviour owner, string name) { _all.RemoveAll(e => e.owner == (object)owner && (name == null || e.name == name)); }
        internal static bool IsInvoking(MonoBehaviour owner, string name) { return _all.Exists(e => e.owner == (object)owner && (name == null || e.name == name)); }

        internal static void Tick()
        {
            foreach (Entry e in _all.ToArray())
            {
                if (!_all.Contains(e)) continue;
                if (!Object.Alive(e.owner)) { _all.Remove(e); continue; }
                if (Time.time < e.at) continue;
                if (e.repeat >= 0f) e.at += Mathf.Max(e.repeat, Time.deltaTime); else _all.Remove(e);
                if (e.owner.gameObject.activeInHierarchy) Messages.Call(e.owner, e.name, null);
            }
        }
    }
}

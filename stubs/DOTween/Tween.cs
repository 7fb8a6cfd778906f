// Stand-in for DOTween's Tween: what tweeners and sequences share (delay, loops, ease, callbacks) and how a tween moves along its timeline.
using System;
using UnityEngine;

namespace DG.Tweening
{
    internal enum UpdateMode { Update, Goto, Silent }

    public abstract class Tween
    {
        private const double Epsilon = 1e-6;

        public object id;
        public object target;

        internal UpdateType updateType;
        internal bool isIndependentUpdate;
        internal float delay, duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease easeType;
        internal AnimationCurve easeCurve;
        internal float easeOvershootOrAmplitude, easePeriod;
        internal bool autoKill, isRelative;
        internal TweenCallback onStart, onUpdate, onStepComplete, onComplete, onKill;

        /// <summary>
        /// Every tween starts out playing here. DOTween instead follows DOTween.defaultAutoPlay, so
        /// a real tween created while that is set to None waits for Play.
        /// </summary>
        internal bool active = true, isPlaying = true, isComplete, startupDone, playedOnce, delayComplete = true;
        internal double elapsedDelay, position;
        internal int completedLoops;
        internal Sequence parent;
        internal readonly int createdFrame;
        internal int moveStamp;

        internal Tween()
        {
            updateType = DOTween.defaultUpdateType;
            isIndependentUpdate = DOTween.defaultTimeScaleIndependent;
            autoKill = DOTween.defaultAutoKill;
            easeType = DOTween.defaultEaseType;
            easeOvershootOrAmplitude = DOTween.defaultEaseOvershootOrAmplitude;
            easePeriod = DOTween.defaultEasePeriod;
            loopType = DOTween.defaultLoopType;
            createdFrame = Time.frameCount;
            TweenManager.Add(this);
        }

        internal double FullDuration { get { return loops < 0 ? double.PositiveInfinity : (double)duration * loops; } }

        internal Tween Root()
        {
            Tween t = this;
            while (t.parent != null) t = t.parent;
            return t;
        }

        // Captures start values (tweeners); false when the target is gone.
        internal abstract bool Startup();
        // Shows the tween at a position inside the current loop (0..duration).
        internal abstract void RenderLoop(double loopPosition, UpdateMode mode, bool sequenceCallbacks);
        internal virtual void BeginLoop() { }
        internal virtual void KillChildren() { }

        internal virtual void ResetToStart()
        {
            if (!startupDone) return;
            isComplete = false;
            completedLoops = 0;
            position = 0;
            RenderLoop(0, UpdateMode.Silent, false);
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal bool DoStartup()
        {
            startupDone = true;
            bool ok;
            try { ok = Startup(); }
            catch (Exception e) { Debug.LogWarning("DOTween: a tween's target or getter failed and the tween was killed: " + e.Message); ok = false; }
            if (!ok) Root().DoKill();
            return ok;
        }

        // One pass of the player loop for a top-level tween.
        internal void Update(float deltaTime)
        {
            if (!delayComplete)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay) return;
                deltaTime = (float)(elapsedDelay - delay);
                elapsedDelay = delay;
                delayComplete = true;
            }
            MoveTo(position + deltaTime, UpdateMode.Update, false);
            AfterMove();
        }

        internal void AfterMove()
        {
            if (!active || !isComplete) return;
            isPlaying = false;
            if (autoKill) DoKill();
        }

        // Moves the whole tween (all loops, delay excluded) to a position, firing what the mode allows.
        internal void MoveTo(double to, UpdateMode mode, bool sequenceCallbacks)
        {
            if (!active) return;
            if (!startupDone && !DoStartup()) return;
            if (!playedOnce && mode == UpdateMode.Update)
            {
                playedOnce = true;
                Fire(onStart);
                if (!active) return;
            }
            if (isComplete && to >= position) return;
            bool wasComplete = isComplete;
            int oldLoops = completedLoops, stamp = ++moveStamp;
            double full = FullDuration;
            if (to > full) to = full;
            if (to < 0) to = 0;
            if (duration <= 0f)
            {
                completedLoops = loops < 0 ? 1 : Math.Max(1, loops);
                isComplete = true;
                position = 0;
                RenderLoop(0, mode, sequenceCallbacks);
            }
            else if (to < position)
            {
                int loop = (int)Math.Floor(to / duration);
                if (loops >= 0 && loop >= loops) loop = loops - 1;
                isComplete = false;
                completedLoops = loop;
                position = to;
                RenderLoop(to - loop * (double)duration, mode, sequenceCallbacks);
            }
            else
            {
                while (active)
                {
                    double loopStart = completedLoops * (double)duration;
                    if (to < loopStart + duration - Epsilon)
                    {
                        RenderLoop(Math.Max(0, to - loopStart), mode, sequenceCallbacks);
                        if (stamp != moveStamp) return;
                        break;
                    }
                    RenderLoop(duration, mode, sequenceCallbacks);
                    if (!active || stamp != moveStamp) return;
                    completedLoops++;
                    if (loops >= 0 && completedLoops >= loops)
                    {
                        isComplete = true;
                        to = full;
                        break;
                    }
                    BeginLoop();
                }
                position = to;
            }
            if (!active || stamp != moveStamp) return;
            if (mode == UpdateMode.Update)
            {
                Fire(onUpdate);
                for (int i = oldLoops; i < completedLoops && active; i++) Fire(onStepComplete);
            }
            if (active && isComplete && !wasComplete && mode != UpdateMode.Silent) Fire(onComplete);
        }

        internal void DoKill()
        {
            if (!active) return;
            active = false;
            isPlaying = false;
            KillChildren();
            TweenManager.Remove(this);
            Fire(onKill);
        }

        internal void DoComplete(bool withCallbacks)
        {
            if (!active || parent != null || loops < 0 || isComplete) return;
            delayComplete = true;
            MoveTo(FullDuration, UpdateMode.Goto, withCallbacks);
            AfterMove();
        }

        internal void DoPlay()
        {
            if (!active || parent != null || isPlaying || isComplete) return;
            isPlaying = true;
        }

        internal void DoPause()
        {
            if (!active || parent != null || !isPlaying) return;
            isPlaying = false;
        }

        internal bool Matches(object targetOrId)
        {
            if (targetOrId == null) return false;
            if (ReferenceEquals(target, targetOrId) || ReferenceEquals(id, targetOrId)) return true;
            return id != null && !(id is UnityEngine.Object) && id.Equals(targetOrId);
        }

        internal float LoopElapsed()
        {
            if (isComplete) return duration;
            return (float)(position - completedLoops * (double)duration);
        }
    }
}

// Stand-in for DOTween's Sequence: a timeline of nested tweens and callbacks that plays as one tween.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public double at;
            public Tween tween;
            public TweenCallback callback;
        }

        private readonly List<Item> _items = new List<Item>();
        private double _lastPosition = -1, _lastInsert;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        private bool Contains(Tween t)
        {
            foreach (Item it in _items)
                if (it.tween == t || (it.tween is Sequence s && s.Contains(t))) return true;
            return false;
        }

        internal void Add(double at, Tween t)
        {
            if (t == null || !t.active || t.parent != null || t == this || (t is Sequence s && s.Contains(this)))
            {
                UnityEngine.Debug.LogWarning("DOTween: a null, killed or already nested tween can't be added to a Sequence");
                return;
            }
            TweenManager.Remove(t);
            t.parent = this;
            t.autoKill = false;
            if (t.loops < 0) t.loops = 1;
            _lastInsert = at;
            at += t.delay;
            t.delay = 0f;
            t.elapsedDelay = 0;
            t.delayComplete = true;
            _items.Add(new Item { at = at, tween = t });
            double end = at + t.FullDuration;
            if (end > duration) duration = (float)end;
        }

        internal void AddCallback(double at, TweenCallback callback)
        {
            _lastInsert = at;
            _items.Add(new Item { at = at, callback = callback });
            if (at > duration) duration = (float)at;
        }

        internal void AddInterval(double interval)
        {
            _lastInsert = duration;
            duration += (float)interval;
        }

        internal double LastInsert { get { return _lastInsert; } }

        internal override bool Startup() { return true; }

        internal override void RenderLoop(double loopPosition, UpdateMode mode, bool sequenceCallbacks)
        {
            double to = loopPosition;
            if (loopType == LoopType.Yoyo && completedLoops % 2 == 1) to = duration - to;
            if (duration > 0f && (easeCurve != null || easeType != Ease.Linear))
                to = duration * EaseManager.Evaluate(this, (float)(to / duration));
            double from = _lastPosition;
            _lastPosition = to;
            bool fire = mode == UpdateMode.Update || (sequenceCallbacks && mode == UpdateMode.Goto);
            int count = _items.Count, stamp = moveStamp;
            if (to >= from)
            {
                for (int i = 0; i < count && active && stamp == moveStamp; i++)
                {
                    Item it = _items[i];
                    if (it.tween == null)
                    {
                        if (fire && it.at > from && it.at <= to) Fire(it.callback);
                        continue;
                    }
                    double end = it.at + it.tween.FullDuration;
                    if (it.at > to || end <= from) continue;
                    it.tween.MoveTo(Math.Min(to, end) - it.at, mode, sequenceCallbacks);
                }
            }
            else
            {
                for (int i = count - 1; i >= 0 && active && stamp == moveStamp; i--)
                {
                    Item it = _items[i];
                    if (it.tween == null)
                    {
                        if (fire && it.at > to && it.at <= from) Fire(it.callback);
                        continue;
                    }
                    if (it.at >= from || !it.tween.startupDone || it.at + it.tween.FullDuration < to) continue;
                    it.tween.MoveTo(Math.Max(0, to - it.at), mode, sequenceCallbacks);
                }
            }
        }

        internal override void BeginLoop()
        {
            if (loopType != LoopType.Yoyo) RewindChildren();
        }

        private void RewindChildren()
        {
            for (int i = _items.Count - 1; i >= 0; i--)
                if (_items[i].tween != null) _items[i].tween.ResetToStart();
            _lastPosition = -1;
        }

        internal override void ResetToStart()
        {
            if (!startupDone) return;
            RewindChildren();
            isComplete = false;
            completedLoops = 0;
            position = 0;
        }

        internal override void KillChildren()
        {
            foreach (Item it in _items.ToArray())
                if (it.tween != null) it.tween.DoKill();
        }

        internal void CollectNested(List<Tween> into)
        {
            foreach (Item it in _items)
            {
                if (it.tween == null) continue;
                into.Add(it.tween);
                if (it.tween is Sequence s) s.CollectNested(into);
            }
        }
    }
}

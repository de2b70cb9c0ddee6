// Stand-in for the tweening library (DG.Tweening): tweens that really run on the frame loop.
// A tween plays its timeline of `duration` seconds `loops` times (-1: for ever), advanced each
// frame (Engine.LateFrame) by Time.deltaTime. A tweener eases a value from what it reads when it
// starts to its end value; a sequence plays tweens one after another. OnStepComplete fires at the
// end of each loop, OnComplete at the end (then the tween is killed unless SetAutoKill(false)).
// A tween whose target (an engine object) was destroyed is killed without callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // The eases the program uses; a tweener's default is OutQuad.
    public enum Ease { Linear, OutQuad, OutQuart }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { FastBeyond360 }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal TweenCallback onStepComplete;
        internal object target;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool autoKill = true;
        internal bool active = true;
        internal bool playing = true;
        internal bool complete;
        internal bool inSequence;
        private bool _started;
        private float _position;
        private int _shownLoop;

        internal Tween(object target, float duration)
        {
            this.target = target;
            this.duration = Math.Max(0f, duration);
            TweenManager.Tweens.Add(this);
        }

        internal float Length => loops < 0 ? float.PositiveInfinity : duration * loops;

        internal bool TargetDestroyed => target is Object o && o == null;

        // Reads the start values; called once, when the timeline first moves.
        internal abstract void Startup();

        // Shows the timeline at this point (seconds into the loop) of the loop with this index.
        internal abstract void Apply(float loopPosition, int loopIndex);

        /// <summary>Moves the timeline to a point (seconds from its start), firing the callbacks on the way.</summary>
        internal void MoveTo(float to)
        {
            if (!active || complete) return;
            if (!_started)
            {
                _started = true;
                Startup();
            }
            var end = to >= Length;
            _position = end ? Length : to;
            var loop = end ? loops - 1 : duration > 0f ? (int)(_position / duration) : 0;
            for (; _shownLoop < loop && active; _shownLoop++)
            {
                Apply(duration, _shownLoop);
                Fire(onStepComplete);
            }
            if (!active) return;
            Apply(end ? duration : _position - loop * duration, loop);
            if (!end || !active) return;
            complete = true;
            Fire(onStepComplete);
            Fire(onComplete);
            if (autoKill && !inSequence) Kill(false);
        }

        internal void Advance(float dt)
        {
            if (playing) MoveTo(_position + dt);
        }

        /// <summary>Jumps to the end (an endless tween cannot), firing the callbacks on the way.</summary>
        internal void Finish()
        {
            if (loops >= 0) MoveTo(Length);
        }

        internal virtual void Kill(bool completeFirst)
        {
            if (completeFirst) Finish();
            active = false;
        }

        /// <summary>The eased 0..1 point of a loop, running back on the odd loops of a yoyo.</summary>
        internal float Eased(float loopPosition, int loopIndex)
        {
            var t = duration > 0f ? Mathf.Clamp01(loopPosition / duration) : 1f;
            if (loopType == LoopType.Yoyo && loopIndex % 2 == 1) t = 1f - t;
            if (ease == Ease.Linear) return t;
            return 1f - (float)Math.Pow(1f - t, ease == Ease.OutQuart ? 4 : 2);
        }

        internal static void Fire(TweenCallback callback)
        {
            try { callback?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    /// <summary>A tween of one value from its start to an end value.</summary>
    public sealed class Tweener : Tween
    {
        // Reads the start value and returns what shows a point of the timeline
        // (eased 0..1, number of whole changes to add for incremental loops).
        private readonly Func<Action<float, int>> _startup;
        private Action<float, int> _apply;

        internal Tweener(object target, float duration, Func<Action<float, int>> startup) : base(target, duration)
        {
            _startup = startup;
        }

        internal override void Startup()
        {
            if (!TargetDestroyed) _apply = _startup();
        }

        internal override void Apply(float loopPosition, int loopIndex)
        {
            if (_apply == null || TargetDestroyed) return;
            _apply(Eased(loopPosition, loopIndex), loopType == LoopType.Incremental ? loopIndex : 0);
        }
    }

    /// <summary>Tweens played one after another on one timeline.</summary>
    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween)> _items = new List<(float, Tween)>();

        internal Sequence() : base(null, 0f) { }

        /// <summary>Places the tween at the end of the sequence.</summary>
        public Sequence Append(Tween tween)
        {
            TweenManager.Tweens.Remove(tween);
            tween.inSequence = true;
            _items.Add((duration, tween));
            duration += tween.Length;
            return this;
        }

        internal override void Startup() { }

        // Each item is moved to its own point; an item reached in this step starts after the one
        // before it has ended, so it reads that one's end value as its start.
        internal override void Apply(float loopPosition, int loopIndex)
        {
            foreach (var (at, tween) in _items)
                if (loopPosition >= at) tween.MoveTo(loopPosition - at);
        }

        internal override void Kill(bool completeFirst)
        {
            base.Kill(completeFirst);
            foreach (var item in _items) item.tween.Kill(false);
        }
    }

    /// <summary>Runs the top-level tweens on the frame loop.</summary>
    internal static class TweenManager
    {
        internal static readonly List<Tween> Tweens = new List<Tween>();

        static TweenManager()
        {
            Engine.LateFrame += Update;
        }

        /// <summary>Does something to each live top-level tween of a target; returns how many.</summary>
        internal static int ForTarget(object target, Action<Tween> action)
        {
            var count = 0;
            foreach (var tween in Tweens.ToArray())
            {
                if (target == null || !tween.active || !ReferenceEquals(tween.target, target)) continue;
                action(tween);
                count++;
            }
            return count;
        }

        private static void Update()
        {
            foreach (var tween in Tweens.ToArray())
            {
                if (tween.TargetDestroyed) tween.active = false;
                if (tween.active) tween.Advance(Time.deltaTime);
            }
            Tweens.RemoveAll(t => !t.active);
        }
    }
}

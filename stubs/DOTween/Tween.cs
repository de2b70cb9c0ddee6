// Stand-in for the tweening library (DG.Tweening): tweens that really run on the frame loop.
// A tween waits its delay, then plays its timeline of `duration` seconds `loops` times (-1: for
// ever), advanced each frame (Engine.LateFrame) by Time.deltaTime, or by the unscaled frame time
// after SetUpdate(true). A tweener eases a value from what it reads when it starts (after its
// delay) to its end value; a sequence plays tweens placed on its own timeline. Callbacks fire as
// the timeline passes them: OnStepComplete at the end of each loop, OnComplete at the end (then
// the tween is killed unless SetAutoKill(false)), OnUpdate after each step. A tween whose target
// (an engine object) was destroyed is killed without callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        /// <summary>What the tween animates (the object a shortcut was called on), or null.</summary>
        public object target;
        public TweenCallback onComplete;
        public TweenCallback onStepComplete;
        public TweenCallback onUpdate;
        public TweenCallback onKill;

        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease;
        internal bool autoKill = true;
        internal bool unscaled;

        internal bool active = true;
        internal bool playing = true;
        internal bool startedUp;
        internal bool complete;
        internal float delayElapsed;
        internal float position;
        internal Sequence parent;

        internal Tween(float duration, Ease ease)
        {
            this.duration = Math.Max(0f, duration);
            this.ease = ease;
        }

        /// <summary>The length of the whole timeline without the delay (infinite for endless loops).</summary>
        internal float TimelineLength => loops < 0 ? float.PositiveInfinity : duration * loops;

        internal bool TargetDestroyed => target is Object o && o == null;

        // Reads the start value; called once, when the timeline first moves.
        internal abstract void Startup();

        // Shows the timeline at this point (seconds into the loop) of the loop with this index.
        internal abstract void Apply(float loopPosition, int loopIndex);

        /// <summary>Advances the tween by its frame time (a top-level tween only).</summary>
        internal void Advance(float dt)
        {
            if (!active || !playing || complete) return;
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
            }
            MoveTo(position + dt);
        }

        /// <summary>Moves the timeline to a position (seconds from its start, without the delay),
        /// firing the callbacks that lie on the way.</summary>
        internal void MoveTo(float to)
        {
            // A finished top-level tween stays where it ended; an item of a sequence can be shown
            // again (a looping sequence) but fires its completion once.
            if (!active || complete && parent == null) return;
            if (!startedUp)
            {
                startedUp = true;
                Startup();
            }
            var total = TimelineLength;
            if (to > total) to = total;
            var previousLoop = LoopOf(position);
            position = to;
            int loop;
            float inLoop;
            if (to >= total)
            {
                loop = loops - 1;
                inLoop = duration;
            }
            else
            {
                loop = LoopOf(to);
                inLoop = to - loop * duration;
            }
            // Each loop passed on the way is shown to its end (a sequence's callbacks there fire).
            for (var l = previousLoop; l < loop && active; l++)
            {
                Apply(duration, l);
                Fire(onStepComplete);
            }
            if (!active) return;
            Apply(inLoop, loop);
            Fire(onUpdate);
            if (to >= total && active && !complete)
            {
                complete = true;
                if (loops > 0) Fire(onStepComplete);
                Fire(onComplete);
                if (autoKill && parent == null) Kill(false);
            }
        }

        private int LoopOf(float at)
        {
            if (duration <= 0f) return 0;
            var loop = (int)Math.Floor(at / duration);
            return loops > 0 ? Math.Min(loop, loops - 1) : loop;
        }

        /// <summary>The eased 0..1 point of a loop, running back on the odd loops of a yoyo.</summary>
        internal float Eased(float loopPosition, int loopIndex)
        {
            var t = duration > 0f ? Mathf.Clamp01(loopPosition / duration) : 1f;
            if (loopType == LoopType.Yoyo && loopIndex % 2 == 1) t = 1f - t;
            return Easing.Evaluate(ease, t);
        }

        internal int Increment(int loopIndex) => loopType == LoopType.Incremental ? loopIndex : 0;

        /// <summary>Jumps to the end, firing the callbacks on the way (endless tweens cannot).</summary>
        internal void Finish()
        {
            if (!active || complete || loops < 0) return;
            delayElapsed = delay;
            MoveTo(TimelineLength);
        }

        internal void Kill(bool completeFirst)
        {
            if (!active) return;
            if (completeFirst) Finish();
            if (!active) return;
            active = false;
            playing = false;
            OnKilled();
            Fire(onKill);
        }

        /// <summary>Back to the start of the timeline, to be played again (start values are kept).</summary>
        internal void Rewind()
        {
            if (!active) return;
            complete = false;
            position = 0f;
            delayElapsed = 0f;
            if (startedUp) ShowStart();
        }

        // Shows the start of the timeline again (a rewind).
        internal virtual void ShowStart() => Apply(0f, 0);

        internal virtual void OnKilled() { }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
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

        internal Tweener(object target, float duration, Func<Action<float, int>> startup) : base(duration, Ease.OutQuad)
        {
            this.target = target;
            _startup = startup;
            TweenManager.Add(this);
        }

        internal override void Startup()
        {
            if (TargetDestroyed) return;
            _apply = _startup();
        }

        internal override void Apply(float loopPosition, int loopIndex)
        {
            if (_apply == null || TargetDestroyed) return;
            _apply(Eased(loopPosition, loopIndex), Increment(loopIndex));
        }
    }

    /// <summary>Tweens and callbacks placed on one timeline.</summary>
    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween)> _items = new List<(float, Tween)>();
        private float _lastAt;
        private int _shownLoop;

        internal Sequence() : base(0f, Ease.Linear)
        {
            TweenManager.Add(this);
        }

        internal Sequence Place(float at, Tween tween)
        {
            if (tween == null || tween.parent != null || !tween.active || startedUp) return this;
            TweenManager.Remove(tween);
            tween.parent = this;
            if (tween.loops < 0) tween.loops = 1;
            _items.Add((at, tween));
            _lastAt = at;
            duration = Math.Max(duration, at + tween.delay + tween.TimelineLength);
            return this;
        }

        internal void Extend(float seconds) => duration += Math.Max(0f, seconds);

        internal void PlaceCallback(float at, TweenCallback callback)
        {
            if (startedUp) return;
            Place(at, new CallbackTween(callback));
            duration = Math.Max(duration, at);
        }

        internal float Duration => duration;
        internal float LastPlacedAt => _lastAt;

        internal override void Startup() { }

        internal override void Apply(float loopPosition, int loopIndex)
        {
            var t = duration > 0f ? Easing.Evaluate(ease, Mathf.Clamp01(loopPosition / duration)) * duration : loopPosition;
            var backwards = loopType == LoopType.Yoyo && loopIndex % 2 == 1;
            if (backwards) t = duration - t;
            if (loopIndex != _shownLoop)
            {
                _shownLoop = loopIndex;
                if (loopType == LoopType.Yoyo)
                {
                    // Going the other way: the items may finish again.
                    foreach (var item in _items) item.tween.complete = false;
                }
                else
                {
                    // A new loop plays the items again from their start; the last placed is put
                    // back first, so the earliest item's start value is what shows.
                    for (var i = _items.Count - 1; i >= 0; i--) _items[i].tween.Rewind();
                }
            }
            if (!backwards)
            {
                foreach (var item in _items)
                {
                    var local = t - item.at - item.tween.delay;
                    // Not reached yet, or finished and shown at its end already.
                    if (local < 0f || item.tween.complete && local >= item.tween.TimelineLength) continue;
                    item.tween.MoveTo(Math.Min(local, item.tween.TimelineLength));
                }
            }
            else
            {
                for (var i = _items.Count - 1; i >= 0; i--)
                {
                    var item = _items[i];
                    if (!item.tween.startedUp) continue;
                    var local = t - item.at - item.tween.delay;
                    item.tween.MoveTo(Mathf.Clamp(local, 0f, item.tween.TimelineLength));
                }
            }
        }

        internal override void OnKilled()
        {
            foreach (var item in _items) item.tween.Kill(false);
        }

        // A callback placed on a sequence: a tween of no length that fires when reached.
        private sealed class CallbackTween : Tween
        {
            private readonly TweenCallback _callback;

            public CallbackTween(TweenCallback callback) : base(0f, Ease.Linear)
            {
                _callback = callback;
                // Not a top-level tween: Place takes it, so it never joins the manager.
            }

            private bool _fired;

            internal override void Startup() { }

            internal override void Apply(float loopPosition, int loopIndex)
            {
                if (_fired) return;
                _fired = true;
                Fire(_callback);
            }

            // Rewound: the callback fires again when the sequence reaches it.
            internal override void ShowStart() => _fired = false;
        }
    }

    /// <summary>Runs the top-level tweens on the frame loop.</summary>
    internal static class TweenManager
    {
        private static readonly List<Tween> Tweens = new List<Tween>();

        static TweenManager()
        {
            Engine.LateFrame += Update;
        }

        internal static void Add(Tween tween) => Tweens.Add(tween);
        internal static void Remove(Tween tween) => Tweens.Remove(tween);

        internal static List<Tween> All() => new List<Tween>(Tweens);

        /// <summary>Does something to each live top-level tween of a target; returns how many.</summary>
        internal static int ForTarget(object target, Action<Tween> action)
        {
            if (target == null) return 0;
            var count = 0;
            foreach (var tween in Tweens.ToArray())
            {
                if (!tween.active || !ReferenceEquals(tween.target, target)) continue;
                action(tween);
                count++;
            }
            return count;
        }

        private static void Update()
        {
            foreach (var tween in Tweens.ToArray())
            {
                if (!tween.active) continue;
                if (tween.TargetDestroyed)
                {
                    tween.active = false;
                    continue;
                }
                tween.Advance(tween.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
            }
            Tweens.RemoveAll(t => !t.active);
        }
    }
}

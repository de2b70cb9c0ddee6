// Stand-in for the tweening library (DG.Tweening): settings and control of a tween (the chained
// Set*/On* calls, Kill, Pause, Play, Complete), sequence building, and the DOTween entry points.
using System.Linq;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.ease = ease;
            return t;
        }

        /// <summary>How many times the timeline plays (-1: for ever) and how each loop starts.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t == null || t.startedUp) return t;
            t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.startedUp) t.delay = delay < 0f ? 0f : delay;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            if (t != null) t.autoKill = autoKillOnCompletion;
            return t;
        }

        /// <summary>With true the tween runs on unscaled time (it goes on while Time.timeScale is 0).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null) t.unscaled = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onStepComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onUpdate = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onKill = action;
            return t;
        }

        /// <summary>Places the tween at the end of the sequence.</summary>
        public static Sequence Append(this Sequence s, Tween t) => s.Place(s.Duration, t);

        /// <summary>Places the tween where the last placed one starts, to run beside it.</summary>
        public static Sequence Join(this Sequence s, Tween t) => s.Place(s.LastPlacedAt, t);

        public static Sequence Insert(this Sequence s, float atPosition, Tween t) => s.Place(atPosition, t);

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (!s.startedUp) s.Extend(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.PlaceCallback(s.Duration, callback);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            s.PlaceCallback(atPosition, callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween for good; with complete true it first jumps to its end.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.parent != null) return;
            t.Kill(complete);
        }

        /// <summary>Jumps to the end of the tween, firing its callbacks.</summary>
        public static void Complete(this Tween t)
        {
            if (t == null || t.parent != null) return;
            t.Finish();
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.parent == null) t.playing = false;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.parent == null && t.active) t.playing = true;
            return t;
        }

        /// <summary>Whether the tween was not killed.</summary>
        public static bool IsActive(this Tween t) => t != null && t.active;

        public static bool IsPlaying(this Tween t) => t != null && t.active && t.playing && !t.complete;

        public static bool IsComplete(this Tween t) => t != null && t.complete;
    }

    public static class DOTween
    {
        /// <summary>A new, empty sequence (it starts playing on the next frame).</summary>
        public static Sequence Sequence() => new Sequence();

        /// <summary>Kills every tween; with complete true each first jumps to its end.</summary>
        public static int KillAll(bool complete = false)
        {
            var tweens = TweenManager.All().Where(t => t.active).ToList();
            foreach (var t in tweens) t.Kill(complete);
            return tweens.Count;
        }

        /// <summary>Kills the tweens of a target.</summary>
        public static int Kill(object target, bool complete = false) => TweenManager.ForTarget(target, t => t.Kill(complete));

        public static int Complete(object target) => TweenManager.ForTarget(target, t => t.Finish());

        public static int Play(object target) => TweenManager.ForTarget(target, t => { if (!t.complete) t.playing = true; });

        public static int Pause(object target) => TweenManager.ForTarget(target, t => t.playing = false);
    }
}

// Stand-in for the tweening library (DG.Tweening): the chained settings of a tween (ease, loops,
// auto-kill, callbacks, pause), sequence building, and the DOTween entry points.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static Tweener SetEase(this Tweener t, Ease ease)
        {
            t.ease = ease;
            return t;
        }

        /// <summary>How many times the timeline plays (-1: for ever) and how each loop starts.</summary>
        public static Tweener SetLoops(this Tweener t, int loops, LoopType loopType)
        {
            t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static Tweener OnStepComplete(this Tweener t, TweenCallback action)
        {
            t.onStepComplete = action;
            return t;
        }

        /// <summary>Stops the tween where it is, until it is played again.</summary>
        public static Tweener Pause(this Tweener t)
        {
            t.playing = false;
            return t;
        }
    }

    public static class DOTween
    {
        /// <summary>A new, empty sequence (it starts playing on the next frame).</summary>
        public static Sequence Sequence() => new Sequence();

        /// <summary>Kills every tween.</summary>
        public static int KillAll()
        {
            var all = TweenManager.Tweens.FindAll(t => t.active);
            foreach (var t in all) t.Kill(false);
            return all.Count;
        }
    }
}

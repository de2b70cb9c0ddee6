// Stand-in for the tweening library (DG.Tweening): the shortcut tweens on engine objects (move,
// rotate, scale, anchored position, canvas-group fade) and the controls of the tweens made from a
// component (DOKill, DOComplete, DOPlay). A shortcut's target is the object it was called on; its
// start value is read when the tween starts.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            Vector(target, () => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            Vector(target, () => target.localScale, v => target.localScale = v, Vector3.one * endValue, duration);

        /// <summary>FastBeyond360: the Euler angles move from the start's to the end values, so
        /// whole turns are made.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode) =>
            new Tweener(target, duration, () =>
            {
                var startEuler = target.rotation.eulerAngles;
                var change = endValue - startEuler;
                return (e, k) => target.rotation = Quaternion.Euler(startEuler + change * (e + k));
            });

        /// <summary>The shortest turn from the start rotation to the end one.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                var start = target.localRotation;
                return (e, k) => target.localRotation = Quaternion.Slerp(start, Quaternion.Euler(endValue), e);
            });

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            Vector(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                var start = target.alpha;
                return (e, k) => target.alpha = start + (endValue - start) * (e + k);
            });

        /// <summary>Kills the tweens made from this component; with complete true each first ends.</summary>
        public static int DOKill(this Component target, bool complete) => TweenManager.ForTarget(target, t => t.Kill(complete));

        /// <summary>Jumps the tweens made from this component to their end, firing their callbacks.</summary>
        public static int DOComplete(this Component target) => TweenManager.ForTarget(target, t => t.Finish());

        /// <summary>Plays the paused tweens made from this component.</summary>
        public static int DOPlay(this Component target) => TweenManager.ForTarget(target, t => t.playing = true);

        private static Tweener Vector(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) =>
            new Tweener(target, duration, () =>
            {
                var start = get();
                var change = end - start;
                return (e, k) => set(start + change * (e + k));
            });
    }
}

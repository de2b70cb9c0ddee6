// Stand-in for the tweening library (DG.Tweening): the shortcut tweens on engine objects (move,
// rotate, scale, anchored position, canvas-group fade) and the target-wide controls (DOKill,
// DOComplete, DOPlay, DOPause on the tweens made from a component). A shortcut's target is the
// object it was called on; its start value is read when the tween starts.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            Vector(target, () => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotation(target, () => target.rotation, q => target.rotation = q, endValue, duration, mode);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotation(target, () => target.localRotation, q => target.localRotation = q, endValue, duration, mode);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                var start = target.anchoredPosition;
                var change = endValue - start;
                return (e, k) => target.anchoredPosition = start + change * (e + k);
            });

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                var start = target.alpha;
                var change = endValue - start;
                return (e, k) => target.alpha = start + change * (e + k);
            });

        // --- the tweens of a target ----------------------------------------------------------

        /// <summary>Kills the tweens made from this component; with complete true each first ends.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        /// <summary>Jumps the tweens made from this component to their end, firing their callbacks.</summary>
        public static int DOComplete(this Component target) => DOTween.Complete(target);

        public static int DOPlay(this Component target) => DOTween.Play(target);

        public static int DOPause(this Component target) => DOTween.Pause(target);

        // --- value kinds ---------------------------------------------------------------------

        private static Tweener Vector(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) =>
            new Tweener(target, duration, () =>
            {
                var start = get();
                var change = end - start;
                return (e, k) => set(start + change * (e + k));
            });

        // Fast: the shortest turn to the end rotation. FastBeyond360: the Euler angles move from
        // the start's to the end values, so whole turns are made. WorldAxisAdd/LocalAxisAdd: the
        // end value is a turn added to the start, about the world or the object's own axes.
        private static Tweener Rotation(object target, Func<Quaternion> get, Action<Quaternion> set, Vector3 end,
            float duration, RotateMode mode) =>
            new Tweener(target, duration, () =>
            {
                var start = get();
                switch (mode)
                {
                    case RotateMode.FastBeyond360:
                    {
                        var startEuler = start.eulerAngles;
                        var change = end - startEuler;
                        return (e, k) => set(Quaternion.Euler(startEuler + change * (e + k)));
                    }
                    case RotateMode.WorldAxisAdd:
                        return (e, k) => set(Quaternion.Euler(end * (e + k)) * start);
                    case RotateMode.LocalAxisAdd:
                        return (e, k) => set(start * Quaternion.Euler(end * (e + k)));
                    default:
                    {
                        var endRotation = Quaternion.Euler(end);
                        (endRotation * Quaternion.Inverse(start)).ToAngleAxis(out var angle, out var axis);
                        if (angle > 180f) angle -= 360f;
                        return (e, k) => set(Quaternion.AngleAxis(angle * k, axis) * Quaternion.SlerpUnclamped(start, endRotation, e));
                    }
                }
            });
    }
}

/*
 * Makes a DOTween Tween awaitable: awaiting adds a one-shot completion callback that resolves a
 * task with the tween itself.
 */
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using DG.Tweening;
namespace Demigiant.DOTween.Extensions {
    public static class TweenExt
    {
        public static TaskAwaiter<Tween> GetAwaiter(this Tween self)
        {
            TaskCompletionSource<Tween> tcs = new TaskCompletionSource<Tween>();

            // Set to null first so the lambda can refer to itself when it unsubscribes.
            TweenCallback onComplete = null;
            onComplete = new TweenCallback(() =>
            {
                // Unsubscribing before SetResult keeps the handler from firing again, because a
                // second SetResult on the same source would throw.
                self.onComplete -= onComplete;
                tcs.SetResult(self);
            });

            self.onComplete += onComplete;

            return tcs.Task.GetAwaiter();
        }
    }
}

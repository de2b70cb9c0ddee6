// Stand-in for the engine's player loop (UnityEngine): the lifecycle messages in the engine's
// order (Awake/OnEnable by DefaultExecutionOrder, Start before the first Update, Update,
// coroutines, async continuations, LateUpdate, OnGUI, end-of-frame coroutines, destroys) on simulated
// time: each Step advances Time.time by a fixed deltaTime.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float time)> Destroys = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly FrameContext Context = new FrameContext();
        private static int _sequence;

        /// <summary>Frame hooks of other stand-ins (tweens, entity processors), run after LateUpdate.</summary>
        public static event Action LateFrame;

        /// <summary>Set while a scene builder runs: new objects wait for the scene's Awake pass.</summary>
        public static int Loading { get; internal set; }

        /// <summary>Makes this thread the main thread: async continuations run on the frame loop.</summary>
        public static void UseThisThread() => SynchronizationContext.SetSynchronizationContext(Context);

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            UseThisThread();
            Time.Advance();
            Input.BeginFrame();
            // Fixed steps catch up with Time.time with no limit on how many run in one frame,
            // unlike Unity, which caps the catch-up with Time.maximumDeltaTime.
            RunFixed();
            var list = Snapshot();
            foreach (var b in list)
                if (!b._started && b.isActiveAndEnabled)
                {
                    b._started = true;
                    CallMessage(b, "Start", null);
                }
            foreach (var b in list)
                if (b._started && b.isActiveAndEnabled)
                    CallMessage(b, "Update", null);
            ResumeCoroutines(c => !(c.Waiting is WaitForEndOfFrame));
            Context.Drain();
            foreach (var b in Snapshot())
                if (b._started && b.isActiveAndEnabled)
                    CallMessage(b, "LateUpdate", null);
            try { LateFrame?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            Context.Drain();
            GUI.Drawn.Clear();
            foreach (var b in Snapshot())
                if (b._started && b.isActiveAndEnabled)
                    CallMessage(b, "OnGUI", null);
            ResumeCoroutines(c => c.Waiting is WaitForEndOfFrame);
            RunDestroys();
            Input.EndFrame();
        }

        private static void RunFixed()
        {
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                foreach (var b in Snapshot())
                    if (b._started && b.isActiveAndEnabled)
                        CallMessage(b, "FixedUpdate", null);
                Physics.SendTriggers();
            }
        }

        private static List<MonoBehaviour> Snapshot() =>
            Behaviours.Where(b => !b._destroyed).OrderBy(b => b._order).ThenBy(b => b._sequence).ToList();

        // --- lifecycle -------------------------------------------------------------------------

        internal static void Activate(GameObject go)
        {
            if (Loading > 0 || !go.activeInHierarchy) return;
            foreach (var g in go.Walk(false).ToList())
                foreach (var mb in g._components.OfType<MonoBehaviour>().ToList())
                    WakeUp(mb);
        }

        /// <summary>The scene's Awake pass: every object of the roots, by execution order.</summary>
        public static void AwakeAll(IEnumerable<GameObject> roots)
        {
            var all = roots.SelectMany(r => r.Walk(false)).SelectMany(g => g._components.OfType<MonoBehaviour>())
                .Select((b, i) => (b, i)).OrderBy(p => OrderOf(p.b.GetType())).ThenBy(p => p.i).Select(p => p.b).ToList();
            foreach (var mb in all) WakeUp(mb);
        }

        private static void WakeUp(MonoBehaviour mb)
        {
            if (mb._destroyed || !mb.gameObject.activeInHierarchy) return;
            if (!mb._awoken)
            {
                mb._awoken = true;
                mb._order = OrderOf(mb.GetType());
                mb._sequence = ++_sequence;
                Behaviours.Add(mb);
                CallMessage(mb, "Awake", null);
            }
            if (mb.enabled && !mb._onEnabled && mb.gameObject.activeInHierarchy && !mb._destroyed)
            {
                mb._onEnabled = true;
                CallMessage(mb, "OnEnable", null);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var g in go.Walk(false).ToList())
                foreach (var mb in g._components.OfType<MonoBehaviour>().ToList())
                {
                    Disable(mb);
                    StopAllCoroutines(mb);
                }
        }

        private static void Disable(MonoBehaviour mb)
        {
            if (!mb._onEnabled) return;
            mb._onEnabled = false;
            CallMessage(mb, "OnDisable", null);
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb && Loading == 0 && c.gameObject.activeInHierarchy) WakeUp(mb);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !b.gameObject.activeInHierarchy || Loading > 0) return;
            if (b.enabled) WakeUp(mb);
            else Disable(mb);
        }

        internal static void Awaken(ScriptableObject so)
        {
            CallMessage(so, "Awake", null);
            CallMessage(so, "OnEnable", null);
        }

        private static int OrderOf(Type t) =>
            t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;

        // --- destroy ---------------------------------------------------------------------------

        internal static void QueueDestroy(Object obj, float t) => Destroys.Add((obj, Time.time + t));

        private static void RunDestroys()
        {
            var due = Destroys.Where(d => d.time <= Time.time).ToList();
            Destroys.RemoveAll(d => d.time <= Time.time);
            foreach (var d in due) DestroyNow(d.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    var all = go.Walk(true).ToList();
                    foreach (var g in all)
                        foreach (var mb in g._components.OfType<MonoBehaviour>().ToList())
                            Disable(mb);
                    foreach (var g in all)
                        foreach (var c in g._components.ToList())
                            DestroyComponent(c);
                    var t = go.transform;
                    if (t._parent != null) t._parent.Children.Remove(t);
                    else SceneManager.RemoveRoot(go);
                    foreach (var g in all) g._destroyed = true;
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component c:
                    if (c is MonoBehaviour m) Disable(m);
                    DestroyComponent(c);
                    c.gameObject._components.Remove(c);
                    break;
                default:
                    // A ScriptableObject gets only OnDestroy in this stub, while Unity also sends
                    // OnDisable to it when it is destroyed.
                    if (obj is ScriptableObject) CallMessage(obj, "OnDestroy", null);
                    obj._destroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopAllCoroutines(mb);
                if (mb._awoken) CallMessage(mb, "OnDestroy", null);
                Behaviours.Remove(mb);
            }
            c._destroyed = true;
        }

        /// <summary>Runs an action as a scene builder runs: objects made wait for the scene's Awake pass.</summary>
        public static void Building(Action build)
        {
            Loading++;
            try { build(); }
            finally { Loading--; }
        }

        /// <summary>The end of a run: OnApplicationQuit on every behaviour, then every scene unloads.</summary>
        public static void Shutdown()
        {
            foreach (var b in Snapshot()) CallMessage(b, "OnApplicationQuit", null);
            SceneManager.Reset();
            Context.Running = 0;
        }

        /// <summary>Destroys every object of a scene that is unloaded.</summary>
        public static void DestroyRoots(IEnumerable<GameObject> roots)
        {
            foreach (var r in roots.ToList()) DestroyNow(r);
        }

        // --- messages --------------------------------------------------------------------------

        internal static void CallMessage(Object target, string name, object arg)
        {
            MethodInfo m;
            var key = (target.GetType(), name);
            lock (Messages)
            {
                if (!Messages.TryGetValue(key, out m))
                {
                    for (var t = target.GetType(); t != null && m == null; t = t.BaseType)
                        m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .Where(x => x.Name == name && x.GetParameters().Length <= 1)
                            .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                    Messages[key] = m;
                }
            }
            if (m == null) return;
            try
            {
                var result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
                // Any message that returns an IEnumerator is started as a coroutine here, Update
                // included, while Unity reports an error for an Update written as a coroutine and
                // does not run it that way.
                if (result is IEnumerator routine && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
                    StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        // --- coroutines ------------------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in Coroutines.Where(c => c.Owner == owner && c.Routine == routine)) c.Done = true;
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var c in Coroutines.Where(c => c.Owner == owner)) c.Done = true;
        }

        private static void ResumeCoroutines(Func<Coroutine, bool> phase)
        {
            foreach (var c in Coroutines.ToList())
            {
                if (c.Done || !phase(c) || !Ready(c)) continue;
                c.Waiting = null;
                Advance(c);
            }
            Coroutines.RemoveAll(c => c.Done);
        }

        private static bool Ready(Coroutine c)
        {
            switch (c.Waiting)
            {
                case WaitForSeconds _: return Time.time >= c.WaitUntilTime;
                case Coroutine other: return other.Done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        private static void Advance(Coroutine c)
        {
            while (!c.Done)
            {
                if (!Object.IsAlive(c.Owner) || !c.Owner.gameObject.activeInHierarchy) { c.Done = true; return; }
                var top = c.Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.Done = true;
                    return;
                }
                if (!more)
                {
                    c.Stack.Pop();
                    if (c.Stack.Count == 0) { c.Done = true; return; }
                    continue;
                }
                var current = top.Current;
                switch (current)
                {
                    case IEnumerator nested:
                        c.Stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        c.WaitUntilTime = Time.time + w.Seconds;
                        c.Waiting = w;
                        return;
                    case Coroutine other when !other.Done:
                        c.Waiting = other;
                        return;
                    case Coroutine _:
                        continue;
                    case AsyncOperation op when op.isDone:
                        continue;
                    // Any other yielded value waits only for the next ResumeCoroutines pass whose
                    // phase admits it, so nothing resumes right after the FixedUpdate steps,
                    // unlike Unity, where WaitForFixedUpdate resumes a coroutine after the physics
                    // step.
                    default:
                        c.Waiting = current;
                        return;
                }
            }
        }

        // --- lookups ---------------------------------------------------------------------------

        internal static IEnumerable<Component> AllComponents(bool includeInactive) =>
            SceneManager.AllRoots().ToList().SelectMany(r => r.Walk(includeInactive)).SelectMany(g => g._components)
                .Where(c => !c._destroyed);

        private sealed class FrameContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback, object)> _queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => _queue.Enqueue((d, state));
            /// <summary>
            /// The callback runs at once on whatever thread calls Send, while Unity's
            /// synchronization context hands a call from another thread to the main thread and
            /// blocks until it has run there.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;

            // Async void methods (async void Awake...) under way.
            public int Running;
            public override void OperationStarted() => Interlocked.Increment(ref Running);
            public override void OperationCompleted() => Interlocked.Decrement(ref Running);

            public void Drain()
            {
                var count = _queue.Count;
                while (count-- > 0 && _queue.TryDequeue(out var item))
                {
                    try { item.Item1(item.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }

            public bool Pending => !_queue.IsEmpty;
        }

        /// <summary>Whether async continuations are queued for the frame loop.</summary>
        public static bool HasPendingContinuations => Context.Pending;

        /// <summary>Whether an async void method is awaiting work that runs on real time: one is
        /// under way and nothing is queued for it on the frame loop.</summary>
        public static bool AwaitingRealTime => Volatile.Read(ref Context.Running) > 0 && !Context.Pending;
    }
}

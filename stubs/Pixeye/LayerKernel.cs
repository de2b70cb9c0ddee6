// Stand-in for the entity-component framework (Pixeye.Actors): the kernel. It gives out entity
// ids, keeps which game object each entity is bound to, grows the component storages with the
// number of entities, and works on the frame loop (Engine.LateFrame): it releases the entities
// whose game object was destroyed (or made a prefab), and works off the queue of scene jobs that SceneMain and
// SceneSub add, one job at a time (a job leaves the queue when its scene is loaded or unloaded).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Pixeye.Actors
{
    public static class LayerKernel
    {
        public sealed class KernelSettings
        {
            /// <summary>How many entities the storages hold at first (they grow when needed).</summary>
            public int SizeEntities = 1024;
        }

        public static readonly KernelSettings Settings = new KernelSettings();

        /// <summary>Scene loads and unloads waiting to be done, the current one first.</summary>
        public static readonly Queue<SceneJob> LoadJobs = new Queue<SceneJob>();

        private static readonly List<StorageBase> Storages = new List<StorageBase>();
        private static readonly Stack<int> FreeIds = new Stack<int>();
        private static int[] _ages = new int[0];
        private static bool[] _alive = new bool[0];
        private static GameObject[] _objects = new GameObject[0];
        private static int _next;

        internal static int Capacity { get; private set; }

        /// <summary>Changes whenever an entity is made or released or gains or loses a component.</summary>
        internal static int Version { get; private set; }

        static LayerKernel()
        {
            Grow(Math.Max(1, Settings.SizeEntities));
            Engine.LateFrame += Frame;
        }

        // --- entities ----------------------------------------------------------------------

        internal static ent Create(GameObject bound)
        {
            var id = FreeIds.Count > 0 ? FreeIds.Pop() : _next++;
            if (id >= Capacity) Grow(Capacity * 2);
            _alive[id] = true;
            _objects[id] = bound;
            Changed();
            return new ent(id, _ages[id]);
        }

        internal static bool IsAlive(int id, int age) =>
            id >= 0 && id < _next && _alive[id] && _ages[id] == age;

        internal static GameObject ObjectOf(int id) => id >= 0 && id < _next ? _objects[id] : null;

        /// <summary>The live entity bound to this game object, if there is one.</summary>
        internal static bool TryFind(GameObject go, out ent entity)
        {
            for (var id = 0; id < _next; id++)
                if (_alive[id] && ReferenceEquals(_objects[id], go))
                {
                    entity = new ent(id, _ages[id]);
                    return true;
                }
            entity = default;
            return false;
        }

        internal static IEnumerable<ent> AliveEntities()
        {
            for (var id = 0; id < _next; id++)
                if (_alive[id]) yield return new ent(id, _ages[id]);
        }

        internal static void Release(int id, bool destroyObject)
        {
            if (id < 0 || id >= _next || !_alive[id]) return;
            foreach (var storage in Storages.ToArray())
                if (storage.Owns(id)) storage.Free(id);
            var go = _objects[id];
            _alive[id] = false;
            _ages[id]++;
            _objects[id] = null;
            FreeIds.Push(id);
            Changed();
            if (destroyObject && go != null) Object.Destroy(go);
        }

        // --- storages ----------------------------------------------------------------------

        internal static void Register(StorageBase storage)
        {
            storage.Grow(Capacity);
            Storages.Add(storage);
        }

        internal static void Changed() => Version++;

        private static void Grow(int capacity)
        {
            Capacity = capacity;
            var oldLength = _ages.Length;
            Array.Resize(ref _ages, capacity);
            for (var i = oldLength; i < capacity; i++) _ages[i] = 1;
            Array.Resize(ref _alive, capacity);
            Array.Resize(ref _objects, capacity);
            foreach (var storage in Storages) storage.Grow(capacity);
        }

        // --- the frame ---------------------------------------------------------------------

        private static void Frame()
        {
            // An entity whose game object was destroyed ends with it; so does one made for an
            // object that was then made a prefab (assets are never entities).
            for (var id = 0; id < _next; id++)
                if (_alive[id] && !ReferenceEquals(_objects[id], null) && (_objects[id] == null || _objects[id]._isAsset))
                    Release(id, false);

            if (LoadJobs.Count == 0) return;
            var job = LoadJobs.Peek();
            if (!job.Started) job.Start();
            if (job.Done) LoadJobs.Dequeue();
        }
    }

    /// <summary>A scene load or unload waiting in LayerKernel.LoadJobs.</summary>
    public sealed class SceneJob
    {
        public enum Kind { Change, Add, Remove }

        public readonly string Scene;
        public readonly Kind Action;
        private AsyncOperation _operation;
        private bool _failed;

        internal SceneJob(string scene, Kind action)
        {
            Scene = scene;
            Action = action;
        }

        internal bool Started { get; private set; }
        internal bool Done => _failed || _operation != null && _operation.isDone;

        internal void Start()
        {
            Started = true;
            try
            {
                switch (Action)
                {
                    case Kind.Change:
                        _operation = SceneManager.LoadSceneAsync(Scene, LoadSceneMode.Single);
                        break;
                    case Kind.Add:
                        _operation = SceneManager.LoadSceneAsync(Scene, LoadSceneMode.Additive);
                        break;
                    default:
                        _operation = SceneManager.UnloadSceneAsync(Scene);
                        break;
                }
            }
            catch (Exception e)
            {
                _failed = true;
                Debug.LogException(e);
            }
            if (_operation == null) _failed = true;
        }

        public override string ToString() => $"{Action} {Scene}";
    }

    /// <summary>The main scene: changing it unloads every other scene.</summary>
    public static class SceneMain
    {
        public static void ChangeTo(string name) => LayerKernel.LoadJobs.Enqueue(new SceneJob(name, SceneJob.Kind.Change));
    }

    /// <summary>Scenes added to and removed from the main scene.</summary>
    public static class SceneSub
    {
        public static void Add(string name) => LayerKernel.LoadJobs.Enqueue(new SceneJob(name, SceneJob.Kind.Add));
        public static void Remove(string name) => LayerKernel.LoadJobs.Enqueue(new SceneJob(name, SceneJob.Kind.Remove));
    }
}

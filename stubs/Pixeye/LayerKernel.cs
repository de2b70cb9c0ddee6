// Stand-in for the entity-component framework (Pixeye.Actors): the kernel. It gives out entity
// ids, keeps which game object each entity is bound to, grows the component storages with the
// number of entities, and on the frame loop (Engine.LateFrame) releases the entities whose game
// object was destroyed (or made a prefab) and works off the queue of scene loads and unloads that
// SceneMain and SceneSub add, one at a time (a job leaves the queue when its scene is done).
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
        private static bool[] _alive = new bool[0];
        private static GameObject[] _objects = new GameObject[0];
        private static int _next = 1;

        static LayerKernel()
        {
            Grow(Math.Max(2, Settings.SizeEntities));
            Engine.LateFrame += Frame;
        }

        internal static ent Create(GameObject bound)
        {
            var id = _next++;
            if (id >= _alive.Length) Grow(_alive.Length * 2);
            _alive[id] = true;
            _objects[id] = bound;
            return new ent(id);
        }

        internal static bool IsAlive(int id) => id > 0 && id < _next && _alive[id];

        internal static GameObject ObjectOf(int id) => IsAlive(id) ? _objects[id] : null;

        internal static IEnumerable<ent> Alive()
        {
            for (var id = 1; id < _next; id++)
                if (_alive[id]) yield return new ent(id);
        }

        internal static void Release(int id, bool destroyObject)
        {
            if (!IsAlive(id)) return;
            foreach (var storage in Storages.ToArray()) storage.Free(id);
            var go = _objects[id];
            _alive[id] = false;
            _objects[id] = null;
            if (destroyObject && go != null) Object.Destroy(go);
        }

        internal static void Register(StorageBase storage)
        {
            storage.Grow(_alive.Length);
            Storages.Add(storage);
        }

        private static void Grow(int capacity)
        {
            Array.Resize(ref _alive, capacity);
            Array.Resize(ref _objects, capacity);
            foreach (var storage in Storages) storage.Grow(capacity);
        }

        private static void Frame()
        {
            for (var id = 1; id < _next; id++)
                if (_alive[id] && !ReferenceEquals(_objects[id], null) && (_objects[id] == null || _objects[id]._isAsset))
                    Release(id, false);
            if (LoadJobs.Count > 0 && LoadJobs.Peek().Done()) LoadJobs.Dequeue();
        }
    }

    /// <summary>A scene load or unload waiting in LayerKernel.LoadJobs.</summary>
    public sealed class SceneJob
    {
        private readonly Func<AsyncOperation> _start;
        private AsyncOperation _operation;
        private bool _started;

        internal SceneJob(Func<AsyncOperation> start) { _start = start; }

        // Starts the job the first time; true once its scene is loaded or unloaded (or it failed).
        internal bool Done()
        {
            if (!_started)
            {
                _started = true;
                try { _operation = _start(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return _operation == null || _operation.isDone;
        }
    }

    /// <summary>The main scene: changing it unloads every other scene.</summary>
    public static class SceneMain
    {
        public static void ChangeTo(string name) =>
            LayerKernel.LoadJobs.Enqueue(new SceneJob(() => SceneManager.LoadSceneAsync(name, LoadSceneMode.Single)));
    }

    /// <summary>Scenes added to and removed from the main scene.</summary>
    public static class SceneSub
    {
        public static void Add(string name) =>
            LayerKernel.LoadJobs.Enqueue(new SceneJob(() => SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive)));

        public static void Remove(string name) =>
            LayerKernel.LoadJobs.Enqueue(new SceneJob(() => SceneManager.UnloadSceneAsync(name)));
    }
}

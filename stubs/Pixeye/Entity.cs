// Stand-in for the entity-component framework (Pixeye.Actors): the entity handle `ent`, the
// component storages and the groups. An entity is an id in the kernel (ids are not given out
// twice, and 0 is none); each component type T has one static array Storage<T>.components indexed
// by the id. The program may declare a subclass of Storage<T> (with its own Create and Dispose):
// it is found among the loaded assemblies and its one instance is used. A group holds the live
// entities that have all of its component types, in id order, as they were when a loop began.
#pragma warning disable CS8981 // the framework's own lower-case type names (ent, indexes)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Pixeye.Actors
{
    public readonly struct ent
    {
        public readonly int id;

        internal ent(int id) { this.id = id; }

        /// <summary>Whether the entity is alive (made and not released).</summary>
        public bool exist => LayerKernel.IsAlive(id);

        /// <summary>The transform of the game object the entity is bound to.</summary>
        public Transform transform
        {
            get
            {
                var go = LayerKernel.ObjectOf(id);
                return go != null ? go.transform : null;
            }
        }

        /// <summary>A component of the game object the entity is bound to.</summary>
        public T GetMono<T>()
        {
            var go = LayerKernel.ObjectOf(id);
            return go != null ? go.GetComponent<T>() : default;
        }

        /// <summary>Gives the entity this component instance (it replaces one already there).</summary>
        public void Set<T>(T component)
        {
            if (!exist) throw new InvalidOperationException($"Entity {id} does not exist: cannot set {typeof(T).Name}.");
            Storage<T>.Instance.Add(id, component);
        }

        /// <summary>The entity's component; one made by the storage's Create is added first when it has none.</summary>
        public ref T Get<T>()
        {
            if (exist && !Storage<T>.Instance.Owns(id)) Set(Storage<T>.Instance.Create());
            return ref Storage<T>.components[id];
        }

        public bool Has<T>() => exist && Storage<T>.Instance.Owns(id);

        /// <summary>Takes the component off the entity (its storage's Dispose sees it first).</summary>
        public void Remove<T>()
        {
            if (exist) Storage<T>.Instance.Free(id);
        }

        /// <summary>Ends the entity: its components are taken off and its game object is destroyed.</summary>
        public void Release() => LayerKernel.Release(id, true);
    }

    /// <summary>Entity ids, as a storage's Dispose receives them.</summary>
    public sealed class indexes : IEnumerable<int>
    {
        private readonly int[] _ids;

        internal indexes(params int[] ids) { _ids = ids; }

        public IEnumerator<int> GetEnumerator() => ((IEnumerable<int>)_ids).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class StorageBase
    {
        // Which entity ids have this component.
        internal bool[] owned = new bool[0];

        internal bool Owns(int id) => id > 0 && id < owned.Length && owned[id];

        internal abstract void Grow(int capacity);

        /// <summary>Takes the component off an entity: Dispose sees it, then the slot is cleared.</summary>
        internal abstract void Free(int id);
    }

    public class Storage<T> : StorageBase
    {
        public static T[] components = new T[0];

        internal static readonly Storage<T> Instance = Make();

        /// <summary>Makes a component for an entity that is given one without an instance.</summary>
        public virtual T Create() => (T)Activator.CreateInstance(typeof(T), true);

        /// <summary>Called with the ids whose component is being taken off; the components are still in their slots.</summary>
        public virtual void Dispose(indexes disposed) { }

        internal void Add(int id, T component)
        {
            components[id] = component;
            owned[id] = true;
        }

        internal override void Free(int id)
        {
            if (!Owns(id)) return;
            try { Dispose(new indexes(id)); }
            catch (Exception e) { Debug.LogException(e); }
            components[id] = default;
            owned[id] = false;
        }

        internal override void Grow(int capacity)
        {
            Array.Resize(ref components, capacity);
            Array.Resize(ref owned, capacity);
        }

        private static Storage<T> Make()
        {
            var own = typeof(StorageBase).Assembly.GetName().Name;
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == own))
                .SelectMany(Types)
                .FirstOrDefault(t => !t.IsAbstract && t.IsSubclassOf(typeof(Storage<T>))) ?? typeof(Storage<T>);
            var storage = (Storage<T>)Activator.CreateInstance(type, true);
            LayerKernel.Register(storage);
            return storage;
        }

        private static Type[] Types(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }
    }

    public abstract class GroupCore : IEnumerable<ent>
    {
        private readonly StorageBase[] _storages;

        protected GroupCore(params StorageBase[] storages) { _storages = storages; }

        // A new list each loop, so a change made while looping does not disturb it.
        public List<ent>.Enumerator GetEnumerator() =>
            LayerKernel.Alive().Where(e => _storages.All(s => s.Owns(e.id))).ToList().GetEnumerator();

        IEnumerator<ent> IEnumerable<ent>.GetEnumerator() => GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Group<T> : GroupCore
    {
        public Group() : base(Storage<T>.Instance) { }
    }

    public class Group<T, Y> : GroupCore
    {
        public Group() : base(Storage<T>.Instance, Storage<Y>.Instance) { }
    }

    public class Group<T, Y, U> : GroupCore
    {
        public Group() : base(Storage<T>.Instance, Storage<Y>.Instance, Storage<U>.Instance) { }
    }
}

// Stand-in for the entity-component framework (Pixeye.Actors): the entity handle `ent` and the
// list of entity ids passed to Storage.Dispose. An entity is an id in the kernel; its components
// live in the storages, one array per component type indexed by the id.
#pragma warning disable CS8981 // the framework's own lower-case type names (ent, indexes)
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pixeye.Actors
{
    /// <summary>A handle of an entity: its id and the age of that id when the handle was made, so
    /// a handle of a released entity no longer exists even when the id is given out again.</summary>
    public readonly struct ent : IEquatable<ent>
    {
        public readonly int id;
        internal readonly int age;

        internal ent(int id, int age)
        {
            this.id = id;
            this.age = age;
        }

        /// <summary>Whether the entity is alive (made and not released).</summary>
        public bool exist => LayerKernel.IsAlive(id, age);

        /// <summary>The transform of the game object the entity is bound to.</summary>
        public Transform transform
        {
            get
            {
                var go = exist ? LayerKernel.ObjectOf(id) : null;
                return go != null ? go.transform : null;
            }
        }

        /// <summary>A component of the game object the entity is bound to.</summary>
        public T GetMono<T>()
        {
            var go = exist ? LayerKernel.ObjectOf(id) : null;
            return go != null ? go.GetComponent<T>() : default;
        }

        /// <summary>Gives the entity this component instance (it replaces one already there).</summary>
        public void Set<T>(T component)
        {
            if (!exist) throw new InvalidOperationException($"Entity {id} does not exist: cannot set {typeof(T).Name}.");
            Storage<T>.Instance.Add(id, component);
        }

        /// <summary>Gives the entity a new component made by its storage's Create.</summary>
        public ref T Set<T>()
        {
            Set(Storage<T>.Instance.Create());
            return ref Storage<T>.components[id];
        }

        /// <summary>The entity's component; one made by the storage's Create is added first when the
        /// entity has none.</summary>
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

        /// <summary>Ends the entity: its components are disposed and taken off, and the game object
        /// it is bound to is destroyed.</summary>
        public void Release()
        {
            if (exist) LayerKernel.Release(id, true);
        }

        public bool Equals(ent other) => id == other.id && age == other.age;
        public override bool Equals(object obj) => obj is ent other && Equals(other);
        public override int GetHashCode() => id * 397 ^ age;
        public static bool operator ==(ent a, ent b) => a.Equals(b);
        public static bool operator !=(ent a, ent b) => !a.Equals(b);
        public override string ToString() => $"ent {id} (age {age}{(exist ? "" : ", released")})";
    }

    /// <summary>Entity ids, as a storage's Dispose receives them.</summary>
    public sealed class indexes : IEnumerable<int>
    {
        private readonly List<int> _ids = new List<int>();

        internal indexes(IEnumerable<int> ids) { _ids.AddRange(ids); }

        public int length => _ids.Count;
        public int this[int index] => _ids[index];

        public List<int>.Enumerator GetEnumerator() => _ids.GetEnumerator();
        IEnumerator<int> IEnumerable<int>.GetEnumerator() => _ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _ids.GetEnumerator();
    }
}

// Stand-in for the entity-component framework (Pixeye.Actors): groups. A group holds the live
// entities that have all of its component types, in id order. It is filled from the storages when
// it is read after any entity gained or lost a component or was made or released; a loop over a
// group walks the entities as they were when the loop began.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Pixeye.Actors
{
    public abstract class GroupCore : IEnumerable<ent>
    {
        private readonly StorageBase[] _storages;
        private List<ent> _entities = new List<ent>();
        private int _version = -1;

        protected GroupCore(params StorageBase[] storages) { _storages = storages; }

        /// <summary>The number of entities in the group.</summary>
        public int length => Entities.Count;

        public ent this[int index] => Entities[index];

        public List<ent>.Enumerator GetEnumerator() => Entities.GetEnumerator();
        IEnumerator<ent> IEnumerable<ent>.GetEnumerator() => Entities.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Entities.GetEnumerator();

        private List<ent> Entities
        {
            get
            {
                if (_version == LayerKernel.Version) return _entities;
                // A new list each time, so a loop still running over the old one is not disturbed.
                var list = new List<ent>();
                foreach (var e in LayerKernel.AliveEntities())
                {
                    var all = true;
                    foreach (var s in _storages)
                        if (!s.Owns(e.id)) { all = false; break; }
                    if (all) list.Add(e);
                }
                _entities = list;
                _version = LayerKernel.Version;
                return list;
            }
        }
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

    public class Group<T, Y, U, I> : GroupCore
    {
        public Group() : base(Storage<T>.Instance, Storage<Y>.Instance, Storage<U>.Instance, Storage<I>.Instance) { }
    }
}

// Stand-in for the entity-component framework (Pixeye.Actors): component storages. Each
// component type T has one static array Storage<T>.components indexed by entity id. The program
// may declare a subclass of Storage<T> (with its own Create and Dispose); the framework finds it
// among the loaded assemblies and makes the one instance it uses, or uses a plain Storage<T>.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Pixeye.Actors
{
    /// <summary>What the kernel and the groups need of a storage, whatever its component type.</summary>
    public abstract class StorageBase
    {
        // Which entity ids have this component.
        internal bool[] owned = new bool[0];

        internal abstract Type ComponentType { get; }

        internal bool Owns(int id) => id >= 0 && id < owned.Length && owned[id];

        internal abstract void Grow(int capacity);

        /// <summary>Takes the component off an entity: Dispose sees it, then the slot is cleared.</summary>
        internal abstract void Free(int id);
    }

    public class Storage<T> : StorageBase
    {
        public static T[] components = new T[LayerKernel.Capacity];

        // The one storage of T: the program's subclass when there is one.
        internal static readonly Storage<T> Instance = Make();

        internal override Type ComponentType => typeof(T);

        /// <summary>Makes a component for an entity that is given one without an instance.</summary>
        public virtual T Create() => (T)Activator.CreateInstance(typeof(T), true);

        /// <summary>Called with the ids whose component is being taken off (removed or released);
        /// the components are still in their slots.</summary>
        public virtual void Dispose(indexes disposed) { }

        internal void Add(int id, T component)
        {
            components[id] = component;
            if (owned[id]) return;
            owned[id] = true;
            LayerKernel.Changed();
        }

        internal override void Free(int id)
        {
            if (!Owns(id)) return;
            try { Dispose(new indexes(new[] { id })); }
            catch (Exception e) { UnityEngine.Debug.LogException(e); }
            components[id] = default;
            owned[id] = false;
            LayerKernel.Changed();
        }

        internal override void Grow(int capacity)
        {
            if (components.Length < capacity) Array.Resize(ref components, capacity);
            if (owned.Length < capacity) Array.Resize(ref owned, capacity);
        }

        private static Storage<T> Make()
        {
            var type = FindSubclass() ?? typeof(Storage<T>);
            var storage = (Storage<T>)Activator.CreateInstance(type, true);
            storage.Grow(LayerKernel.Capacity);
            LayerKernel.Register(storage);
            return storage;
        }

        // A concrete subclass of Storage<T> in the assemblies that use this framework.
        private static Type FindSubclass()
        {
            var own = typeof(StorageBase).Assembly;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly != own && !assembly.GetReferencedAssemblies().Any(a => a.Name == own.GetName().Name)) continue;
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                var found = types.FirstOrDefault(t => !t.IsAbstract && !t.IsGenericTypeDefinition &&
                                                      t != typeof(Storage<T>) && typeof(Storage<T>).IsAssignableFrom(t));
                if (found != null) return found;
            }
            return null;
        }
    }
}

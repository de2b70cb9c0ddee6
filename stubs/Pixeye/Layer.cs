// Stand-in for the entity-component framework (Pixeye.Actors): layers, processors and signals.
// A layer is a component of its scene. When it awakes it runs its Setup, where processors are
// added: each processor gets its Group fields (public or not) filled with new groups, and is
// registered as a receiver of the signals it implements IReceive<T> for. Every frame the layer's
// Update ticks the processors that implement ITick, in the order they were added. Send<T> hands a
// signal to every receiver of T registered on the layer. Layer<T>.Actor and Layer<T>.Obj make
// actors and entities on the loaded layer of type T.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Pixeye.Actors
{
    public interface ITick
    {
        void Tick(float delta);
    }

    public interface IReceive<T>
    {
        void HandleSignal(in T arg);
    }

    public abstract class Processor
    {
        /// <summary>The layer that added this processor.</summary>
        protected internal Layer Layer { get; internal set; }
    }

    [DefaultExecutionOrder(-1000)]
    public abstract class Layer : MonoBehaviour
    {
        // The layers that are awake, first awoken first.
        internal static readonly List<Layer> Awoken = new List<Layer>();
        // Set while a layer instantiates an actor, so the actor knows its layer from its first message.
        internal static Layer Creating;

        [NonSerialized] private readonly List<Processor> _processors = new List<Processor>();
        [NonSerialized] private readonly Dictionary<Type, List<object>> _receivers = new Dictionary<Type, List<object>>();
        [NonSerialized] private bool _setUp;

        /// <summary>Makes actors on this layer.</summary>
        public ActorFactory Actor { get; private set; }

        /// <summary>Makes entities of plain game objects on this layer.</summary>
        public ObjFactory Obj { get; private set; }

        /// <summary>Adds the layer's processors.</summary>
        protected virtual void Setup() { }

        private void Awake()
        {
            Actor = new ActorFactory(this);
            Obj = new ObjFactory(this);
            Awoken.Add(this);
            Bind();
            if (_setUp) return;
            _setUp = true;
            Setup();
        }

        private void Update()
        {
            var delta = Time.deltaTime;
            foreach (var processor in _processors.ToArray())
            {
                if (!(processor is ITick tick)) continue;
                try { tick.Tick(delta); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        private void OnDestroy()
        {
            Awoken.Remove(this);
            Unbind();
            _processors.Clear();
            _receivers.Clear();
        }

        // Layer<T> makes itself the loaded layer of T.
        internal virtual void Bind() { }
        internal virtual void Unbind() { }

        /// <summary>Adds a processor: its groups are filled and its signals registered.</summary>
        public P Add<P>() where P : Processor
        {
            var processor = (P)Activator.CreateInstance(typeof(P), true);
            processor.Layer = this;
            for (var t = typeof(P); t != null && t != typeof(Processor); t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                                  BindingFlags.DeclaredOnly))
                    if (typeof(GroupCore).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract)
                        field.SetValue(processor, Activator.CreateInstance(field.FieldType));
            _processors.Add(processor);
            AddReceiver(processor);
            return processor;
        }

        /// <summary>Hands the signal to every receiver of its type on this layer, in the order they
        /// were registered.</summary>
        public void Send<T>(ref T signal)
        {
            if (!_receivers.TryGetValue(typeof(T), out var list)) return;
            foreach (var receiver in list.ToArray())
            {
                // A receiver that was destroyed without unregistering hears nothing more.
                if (receiver is Object o && o == null)
                {
                    list.Remove(receiver);
                    continue;
                }
                ((IReceive<T>)receiver).HandleSignal(in signal);
            }
        }

        internal void AddReceiver(object receiver)
        {
            foreach (var signal in SignalTypes(receiver))
            {
                if (!_receivers.TryGetValue(signal, out var list)) _receivers[signal] = list = new List<object>();
                if (!list.Contains(receiver)) list.Add(receiver);
            }
        }

        internal void RemoveReceiver(object receiver)
        {
            foreach (var signal in SignalTypes(receiver))
                if (_receivers.TryGetValue(signal, out var list))
                    list.Remove(receiver);
        }

        private static IEnumerable<Type> SignalTypes(object receiver) =>
            receiver.GetType().GetInterfaces()
                .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IReceive<>))
                .Select(i => i.GetGenericArguments()[0]);

        /// <summary>The layer an actor in this scene belongs to: the scene's own layer, else the
        /// layer that awoke last.</summary>
        internal static Layer For(GameObject go)
        {
            if (Creating != null) return Creating;
            var scene = go.scene;
            return Awoken.FirstOrDefault(l => l != null && l.gameObject.scene == scene) ?? Awoken.LastOrDefault(l => l != null);
        }
    }

    public abstract class Layer<T> : Layer where T : Layer<T>
    {
        // Receivers registered before the layer of T awoke; they are added when it does.
        private static readonly List<object> Pending = new List<object>();

        /// <summary>The loaded layer of type T (null when none is loaded).</summary>
        public static T Instance { get; private set; }

        public new static ActorFactory Actor => Loaded.Actor;
        public new static ObjFactory Obj => Loaded.Obj;

        private static Layer Loaded =>
            Instance != null ? (Layer)Instance : throw new InvalidOperationException($"No {typeof(T).Name} is loaded.");

        /// <summary>Registers an object as receiver of the signals it implements IReceive for.</summary>
        public static void AddSignal(object receiver)
        {
            if (Instance != null) Instance.AddReceiver(receiver);
            else if (!Pending.Contains(receiver)) Pending.Add(receiver);
        }

        public static void RemoveSignal(object receiver)
        {
            Pending.Remove(receiver);
            if (Instance != null) Instance.RemoveReceiver(receiver);
        }

        internal override void Bind()
        {
            Instance = (T)this;
            foreach (var receiver in Pending) AddReceiver(receiver);
            Pending.Clear();
        }

        internal override void Unbind()
        {
            if (ReferenceEquals(Instance, this)) Instance = null;
        }
    }

    /// <summary>Makes actors from prefabs on a layer.</summary>
    public sealed class ActorFactory
    {
        private readonly Layer _layer;

        internal ActorFactory(Layer layer) { _layer = layer; }

        /// <summary>Instantiates the prefab registered at this Resources path, at a world position.</summary>
        public Actor Create(string path, Vector3 position)
        {
            var prefab = Resources.Load<GameObject>(path);
            if (prefab == null) throw new ArgumentException($"There is no prefab at the Resources path '{path}'.");
            return Make(() => Object.Instantiate(prefab, position, prefab.transform.rotation));
        }

        /// <summary>Instantiates the prefab under a parent; the position is local to the parent
        /// unless worldSpace is true.</summary>
        public Actor Create(GameObject prefab, Transform parent, Vector3 position, bool worldSpace)
        {
            if (prefab == null) throw new ArgumentNullException(nameof(prefab));
            if (parent == null)
                return Make(() => Object.Instantiate(prefab, position, prefab.transform.rotation));
            var world = worldSpace ? position : parent.TransformPoint(position);
            return Make(() => Object.Instantiate(prefab, world, parent.rotation * prefab.transform.localRotation, parent));
        }

        private Actor Make(Func<GameObject> instantiate)
        {
            var previous = Layer.Creating;
            Layer.Creating = _layer;
            try
            {
                var go = instantiate();
                foreach (var actor in go.GetComponentsInChildren<Actor>(true)) actor.Layer = _layer;
                return go.GetComponent<Actor>();
            }
            finally
            {
                Layer.Creating = previous;
            }
        }
    }

    /// <summary>Makes entities of game objects on a layer.</summary>
    public sealed class ObjFactory
    {
        private readonly Layer _layer;

        internal ObjFactory(Layer layer) { _layer = layer; }

        /// <summary>The entity of this game object: an actor's own entity (made now if it has none
        /// yet), the entity already bound to the object, or a new one bound to it.</summary>
        public ent Init(GameObject go)
        {
            if (go == null) throw new ArgumentNullException(nameof(go));
            var actor = go.GetComponent<Actor>();
            if (actor != null)
            {
                actor.Layer = _layer;
                return actor.MakeEntity();
            }
            return LayerKernel.TryFind(go, out var existing) ? existing : LayerKernel.Create(go);
        }
    }
}

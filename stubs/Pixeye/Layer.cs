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
        private static readonly List<Layer> Awoken = new List<Layer>();

        [NonSerialized] private readonly List<Processor> _processors = new List<Processor>();
        [NonSerialized] private readonly List<object> _receivers = new List<object>();

        /// <summary>Makes actors on this layer.</summary>
        public ActorFactory Actor { get; private set; }

        /// <summary>Makes entities of game objects on this layer.</summary>
        public ObjFactory Obj { get; private set; }

        /// <summary>Adds the layer's processors.</summary>
        protected virtual void Setup() { }

        private void Awake()
        {
            Actor = new ActorFactory(this);
            Obj = new ObjFactory(this);
            Awoken.Add(this);
            Bind();
            Setup();
        }

        private void Update()
        {
            foreach (var processor in _processors.ToArray())
            {
                try { (processor as ITick)?.Tick(Time.deltaTime); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        private void OnDestroy()
        {
            Awoken.Remove(this);
            Unbind();
        }

        // Layer<T> makes itself the loaded layer of T.
        internal virtual void Bind() { }
        internal virtual void Unbind() { }

        /// <summary>Adds a processor: its groups are filled and its signals registered.</summary>
        public P Add<P>() where P : Processor
        {
            var processor = (P)Activator.CreateInstance(typeof(P), true);
            processor.Layer = this;
            foreach (var field in typeof(P).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (typeof(GroupCore).IsAssignableFrom(field.FieldType))
                    field.SetValue(processor, Activator.CreateInstance(field.FieldType));
            _processors.Add(processor);
            AddReceiver(processor);
            return processor;
        }

        /// <summary>Hands the signal to every receiver of its type on this layer, in the order they were registered.</summary>
        public void Send<T>(ref T signal)
        {
            foreach (var receiver in _receivers.ToArray())
            {
                // A receiver that was destroyed without unregistering hears nothing more.
                if (receiver is Object o && o == null) _receivers.Remove(receiver);
                else if (receiver is IReceive<T> r) r.HandleSignal(in signal);
            }
        }

        internal void AddReceiver(object receiver)
        {
            if (!_receivers.Contains(receiver)) _receivers.Add(receiver);
        }

        internal void RemoveReceiver(object receiver) => _receivers.Remove(receiver);

        /// <summary>The layer of an actor's scene, else the layer that awoke last.</summary>
        internal static Layer For(GameObject go) =>
            Awoken.FirstOrDefault(l => l != null && l.gameObject.scene == go.scene) ?? Awoken.LastOrDefault(l => l != null);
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
            return Made(Object.Instantiate(prefab, position, prefab.transform.rotation));
        }

        /// <summary>Instantiates the prefab under a parent; the position is local to the parent unless worldSpace is true.</summary>
        public Actor Create(GameObject prefab, Transform parent, Vector3 position, bool worldSpace)
        {
            var world = worldSpace ? position : parent.TransformPoint(position);
            return Made(Object.Instantiate(prefab, world, parent.rotation * prefab.transform.localRotation, parent));
        }

        private Actor Made(GameObject go)
        {
            foreach (var actor in go.GetComponentsInChildren<Actor>(true)) actor.Layer = _layer;
            return go.GetComponent<Actor>();
        }
    }

    /// <summary>Makes entities of game objects on a layer.</summary>
    public sealed class ObjFactory
    {
        private readonly Layer _layer;

        internal ObjFactory(Layer layer) { _layer = layer; }

        /// <summary>The entity of the game object's actor, made now if it has none yet.</summary>
        public ent Init(GameObject go)
        {
            var actor = go.GetComponent<Actor>();
            actor.Layer = _layer;
            return actor.MakeEntity();
        }
    }
}

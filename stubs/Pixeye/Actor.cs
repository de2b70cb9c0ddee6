// Stand-in for the entity-component framework (Pixeye.Actors): the actor, a component that is an
// entity. The entity is made when the actor is first enabled (or by Obj.Init), and Setup runs
// right after so the actor can give it components; HandleEnable/HandleDisable follow the
// component's OnEnable/OnDisable. The entity is released when the actor is destroyed, and
// releasing the entity destroys the actor's game object.
using System;
using UnityEngine;

namespace Pixeye.Actors
{
    public class Actor : MonoBehaviour
    {
        [NonSerialized] public ent entity;
        [NonSerialized] private Layer _layer;

        /// <summary>The layer the actor belongs to: the one that made it, else its scene's layer.</summary>
        public Layer Layer
        {
            get => _layer != null ? _layer : _layer = Layer.For(gameObject);
            internal set => _layer = value;
        }

        /// <summary>Gives the new entity its components.</summary>
        protected virtual void Setup() { }

        public virtual void HandleEnable() { }

        public virtual void HandleDisable() { }

        internal ent MakeEntity()
        {
            if (entity.id != 0) return entity;
            entity = LayerKernel.Create(gameObject);
            Setup();
            return entity;
        }

        private void OnEnable()
        {
            MakeEntity();
            HandleEnable();
        }

        private void OnDisable() => HandleDisable();

        private void OnDestroy() => LayerKernel.Release(entity.id, false);
    }
}

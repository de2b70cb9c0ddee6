/*
 * Declares the collider component for the Pixeye.Actors entity system, and the static Component
 * class that serves every component type in this namespace. For each type it holds a constant with
 * the full type name and a ref-returning extension method on ent. The method indexes the type's
 * storage by entity id, so callers read and write the stored instance in place. Each Storage
 * subclass supplies Create, the factory the framework uses to make new component instances.
 */
using System;
using Pixeye.Actors;
using UnityEngine;

namespace Sandbox.Scripts.Actors
{
    [Serializable]
    public class ComponentCollider
    {
        public Collider collider;
    }

    public static class Component
    {
        /// <summary>
        /// The strings are full type names and must be changed together with any namespace or class
        /// rename.
        /// </summary>
        public const string Collider = "Sandbox.Scripts.Actors.ComponentCollider";
        public const string Container = "Sandbox.Scripts.Actors.ComponentContainer";
        public const string Ice = "Sandbox.Scripts.Actors.ComponentIce";
        public const string Mass = "Sandbox.Scripts.Actors.ComponentMass";
        public const string Temperature = "Sandbox.Scripts.Actors.ComponentTemperature";
        public const string Volume = "Sandbox.Scripts.Actors.ComponentVolume";
        public const string Weigher = "Sandbox.Scripts.Actors.ComponentWeigher";

        /// <summary>
        /// Returns a reference to the slot for entity.id, so it assumes the entity really has this
        /// component; for an entity without it, the slot holds whatever is stored at that index.
        /// </summary>
        internal static ref ComponentCollider ComponentCollider(this in ent entity) => ref Storage<ComponentCollider>.components[entity.id];
        internal static ref ComponentContainer ComponentContainer(this in ent entity) => ref Storage<ComponentContainer>.components[entity.id];
        internal static ref ComponentIce ComponentIce(this in ent entity) => ref Storage<ComponentIce>.components[entity.id];
        internal static ref ComponentMass ComponentMass(this in ent entity) => ref Storage<ComponentMass>.components[entity.id];
        internal static ref ComponentTemperature ComponentTemperature(this in ent entity) => ref Storage<ComponentTemperature>.components[entity.id];
        internal static ref ComponentVolume ComponentVolume(this in ent entity) => ref Storage<ComponentVolume>.components[entity.id];
        internal static ref ComponentWeigher ComponentWeigher(this in ent entity) => ref Storage<ComponentWeigher>.components[entity.id];
    }

    sealed class StorageCollider : Storage<ComponentCollider>
    {
        public override ComponentCollider Create() => new ComponentCollider();

        public override void Dispose(indexes disposed)
        {
            foreach (var id in disposed)
            {
                ref var component = ref components[id];
            }
        }
    }
}

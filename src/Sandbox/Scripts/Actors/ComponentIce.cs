/*
 * Component data for an ice cube, holding the Matter sent with the ice-in-liquid signal, with its
 * storage factory.
 */
using System;

using Pixeye.Actors;

using SharpMoleculae.Matters;

using UnityEngine.Serialization;


namespace Sandbox.Scripts.Actors
{
    [Serializable]
    public class ComponentIce
    {
        public Matter matter;
    }

    sealed class StorageIce : Storage<ComponentIce>
    {
        public override ComponentIce Create() => new ComponentIce();

        public override void Dispose(indexes disposed)
        {
            foreach (var id in disposed)
            {
                ref var component = ref components[id];
            }
        }
    }
}

/*
 * Component data holding an entity's volume as a double, with its storage factory; new instances
 * start at zero.
 */
using System;
using Pixeye.Actors;
using UnityEngine;


namespace Sandbox.Scripts.Actors
{
    [Serializable]
    public class ComponentVolume
    {
        [ReadOnly] public double value = 0;
    }

    sealed class StorageVolume : Storage<ComponentVolume>
    {
        public override ComponentVolume Create() => new ComponentVolume();

        public override void Dispose(indexes disposed)
        {
            foreach (var id in disposed)
            {
                ref var component = ref components[id];
            }
        }
    }
}

/*
 * Component data holding an entity's temperature and specific heat as doubles, with the storage
 * that creates fresh instances.
 */
using System;
using Pixeye.Actors;
using UnityEngine;


namespace Sandbox.Scripts.Actors
{
    [Serializable]
    public class ComponentTemperature
    {
        /// <summary>
        /// New instances start at zero until something assigns a real value.
        /// </summary>
        [ReadOnly] public double temperature  = 0;
        [ReadOnly] public double specificHeat;
    }

    sealed class StorageTemperature : Storage<ComponentTemperature>
    {
        public override ComponentTemperature Create() => new ComponentTemperature();

        public override void Dispose(indexes disposed)
        {
            foreach (var id in disposed)
            {
                ref var component = ref components[id];
            }
        }
    }
}

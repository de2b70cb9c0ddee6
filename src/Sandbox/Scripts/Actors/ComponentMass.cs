/*
 * Component data for weighable objects: the collider used for overlap tests and the mass value
 * that ProcessorMeasureMass adds up.
 */
using System;

using Pixeye.Actors;
using UnityEngine;


namespace Sandbox.Scripts.Actors
{
    [Serializable]
    public class ComponentMass
    {
        public Collider collider;
        [ReadOnly] public float    value;
    }

    sealed class StorageMass : Storage<ComponentMass>
    {
        public override ComponentMass Create() => new ComponentMass();

        public override void Dispose(indexes disposed)
        {
            foreach (var id in disposed)
            {
                ref var component = ref components[id];
            }
        }
    }
}

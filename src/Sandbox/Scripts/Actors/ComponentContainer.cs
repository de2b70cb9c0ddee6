/*
 * Component data for a liquid container: the collider used for overlap tests and the ids of
 * entities currently inside, which ProcessorMetalInLiquid adds and removes.
 */
using System;
using System.Collections.Generic;

using Pixeye.Actors;

using UnityEngine;


namespace Sandbox.Scripts.Actors
{
    [Serializable]
    public class ComponentContainer
    {
   
      public Collider collider;
      /// <summary>
      /// Holds entity ids, not references; an id is present exactly between the enter and leave
      /// signals sent for it.
      /// </summary>
      [ReadOnly] public List<int> objectsIn = new List<int>();
      
    }

      sealed class StorageContainer : Storage<ComponentContainer>
    {
        public override ComponentContainer Create() => new ComponentContainer();

        public override void Dispose(indexes disposed)
        {
            foreach (var id in disposed)
            {
                ref var component = ref components[id];
            }
        }
    }
}

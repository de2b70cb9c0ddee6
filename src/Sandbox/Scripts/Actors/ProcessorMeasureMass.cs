/*
 * Works out what each scale reads, in two passes per tick. The first pass compares every mass
 * entity's bounds with each weigher's collider and adds or drops its ItemBase in objectsOn. The
 * second pass adds up the mass of each item on a weigher. For container items it also adds the
 * mass of the matter they hold. It then assigns the sum to CurrentMass, whose setter refreshes the
 * label only when the value changed.
 */
using System;
using System.Collections.Generic;
using Default;
using Pixeye.Actors;
using Sandbox.Scripts.Actors;
using UnityEngine;

namespace Sandbox.Scripts.Actors
{
    sealed class ProcessorMeasureMass : Processor, ITick
    {
        public Group<ComponentWeigher>               weighers;
        public Group<ComponentMass>                  masses;

        public void Tick(float delta)
        {
            foreach (var eWeigher in weighers)
            {
                Debug.Log("weigher: " + eWeigher.exist);
                ref var component = ref eWeigher.ComponentWeigher();

                foreach (var eMass in masses)
                {
                    Debug.Log("masses: " + eMass.exist);
                    ref var mass = ref eMass.ComponentMass();

                    if (component.collider.bounds.Intersects(mass.collider.bounds))
                    {
                        // The Contains check keeps each item in the list at most once, however
                        // many ticks it stays on the scale.
                        if (!component.objectsOn.Contains(eMass.GetMono<ItemBase>()))
                        {
                            component.objectsOn.Add(eMass.GetMono<ItemBase>());
                        }
                    }
                    else if (component.objectsOn.Contains(eMass.GetMono<ItemBase>()))
                    {
                        component.objectsOn.Remove(eMass.GetMono<ItemBase>());
                    }
                }
            }
            
            // Summing runs only after every weigher's list has been updated for this tick.
            foreach (var eWeigher in weighers)
            {
                ref var component = ref eWeigher.ComponentWeigher();
                
                float value = 0;
                // Items destroyed while on the scale are dropped first, so the rest are still summed.
                component.objectsOn.RemoveAll(item => item == null);
                foreach (var itemBase in component.objectsOn)
                {
                    if (itemBase == null)
                    {
                        component.objectsOn.Remove(itemBase);
                        return;
                    }

                    // Reads the mass through the item's entity rather than the loop's group, so it
                    // relies on every listed item's entity having a mass component, which holds
                    // for items added by the first pass.
                    ref var mass = ref itemBase.entity.ComponentMass();
                    value += mass.value;

                    var actor = itemBase.entity.GetMono<Actor>();
                    // A container's reading includes its contents: an empty beaker of mass 0.2
                    // holding matter of mass 0.5 adds 0.7.
                    if (actor is Items.Molecular.ContainerItem containerItem)
                    {
                        if (containerItem.Container?.Matter != null)
                        {
                            value += (float)containerItem.Container.Matter.Mass;
                        }
                    }
                }

                component.CurrentMass = value;
            }
        }
    }
}

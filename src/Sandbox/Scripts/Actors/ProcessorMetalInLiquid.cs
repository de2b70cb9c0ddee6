/*
 * Tracks which volume-bearing entities are inside each container and sends SignalMetalInLiquid
 * only on changes. An enter sends isAdd true and a leave sends isAdd false. The container's
 * objectsIn list is the shared state that makes each transition report once instead of every tick.
 */
using System;

using Pixeye.Actors;

using Items.Molecular;

namespace Sandbox.Scripts.Actors
{
    sealed class ProcessorMetalInLiquid : Processor, ITick
    {
        Group<ComponentContainer>                  containers;
        /// <summary>
        /// Members of this group must also have mass, whose collider is the one tested against the
        /// container.
        /// </summary>
        Group<ComponentVolume, ComponentTemperature, ComponentMass> volumeObjects;

        public void Tick(float delta)
        {
            foreach (var entityContainer in containers)
            {
                ref var component = ref entityContainer.ComponentContainer();

                foreach (var entityVolume in volumeObjects)
                {
                    ref var mass   = ref entityVolume.ComponentMass();

                    if (component.collider.bounds.Intersects(mass.collider.bounds))
                    {
                        // The id is recorded only after the signal is sent, so a listener handling
                        // the enter still sees the entity as not yet inside.
                        if (!component.objectsIn.Contains(entityVolume.id))
                        {
                            SignalMetalInLiquid sign;
                            sign.id = entityContainer.id;
                            sign.entity = entityVolume;
                            sign.isAdd = true;
                            Layer.Send(ref sign);
                            component.objectsIn.Add(entityVolume.id);
                        }
                    }
                    else if(component.objectsIn.Contains(entityVolume.id))
                    {
                        SignalMetalInLiquid sign;
                        sign.id = entityContainer.id;
                        sign.entity = entityVolume;
                        sign.isAdd = false;
                        Layer.Send(ref sign);
                        component.objectsIn.Remove(entityVolume.id);
                    }
                }
            }
        }
    }
}

/*
 * Each tick, checks every ice cube against every container by axis-aligned bounds overlap. For
 * each overlapping pair it sends a SignalIceInLiquid carrying the container id, the ice entity,
 * its Matter and its Ice behaviour. Nothing records which pairs were already reported, so the
 * signal repeats on every tick while the bounds overlap.
 */
using Pixeye.Actors;

using SharpMoleculae.Matters;

namespace Sandbox.Scripts.Actors
{
    sealed class ProcessorIceInLiquid : Processor, ITick
    {
        public Group<ComponentContainer> containers;
        /// <summary>
        /// Only entities that have both an ice and a collider component are iterated, so both ref
        /// lookups below are backed by real components.
        /// </summary>
        public Group<ComponentIce, ComponentCollider> iceCubes;

        public void Tick(float delta)
        {
            foreach (var entityContainer in containers)
            {
                ref var component = ref entityContainer.ComponentContainer();

                foreach (var entityIce in iceCubes)
                {
                    ref var collider = ref entityIce.ComponentCollider();
                    ref var ice      = ref entityIce.ComponentIce();

                    // Bounds are world-space axis-aligned boxes, so a cube near a tilted container
                    // can count as inside before it touches the liquid.
                    if (component.collider.bounds.Intersects(collider.collider.bounds))
                    {
                        SignalIceInLiquid sign;
                        sign.id     = entityContainer.id;
                        sign.matter = ice.matter;
                        sign.entity = entityIce;
                        sign.ice    = entityIce.transform.gameObject.GetComponent<Items.Molecular.Ice>();
                        Layer.Send(ref sign);
                    }
                }
            }
        }
    }
}

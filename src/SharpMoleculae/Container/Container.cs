/*
 * A fixed-capacity vessel holding at most one Matter. Filling mixes into existing matter or, when
 * the vessel is empty, takes the matter itself or a measured copy. Pouring hands all or part of it
 * to another container. The Matter setter links the matter back to this container, which clips its
 * volume to the capacity.
 */
using SharpMoleculae.Matters;

namespace SharpMoleculae.Container
{
    public class Container
    {
        
        private Matter _matter;
        public Matter Matter
        {
            get => _matter;
            // _matter must be assigned before PourIntoContainer runs, because that call links back
            // only if this container already holds the matter; it then clips the volume to
            // capacity.
            private set
            {
                _matter = value;
                _matter?.PourIntoContainer(this);
            }
        }
        public double Volume { get; private set; }

        public double EmptyVolume
        {
            get
            {
                // Lifted arithmetic yields null when there is no matter, so an empty container
                // reports its full capacity; 0.2 capacity with 0.15 of matter gives 0.05.
                var empty = Volume - Matter?.Volume;
                if(empty == null)
                    return Volume;
                return (double)empty;
            }
        }

        private protected Container(Matter matter = null, double volume = 0.2)
        {
            Volume = volume;
            Matter = matter;
        }        
        
        /// <summary>
        /// Used by Empty; leaves Matter null.
        /// </summary>
        Container(double volume)
        {
            Volume = volume;
        }

        public void FillWith(Matter matter)
        {
            if (matter == null)
                return;
            
            // An empty container adopts the given object itself; otherwise its volume and heat are
            // mixed in.
            if (Matter == null)
                Matter = matter;
            else
                Matter.MixWith(matter);
        }
        
        public void FillWith(Matter matter, double volume)
        {
            if (matter == null)
                return;
            
            // Asking for more than the source holds moves only what it has.
            if (volume > matter.Volume)
                volume = matter.Volume;
            
            // An empty container takes a copy of the requested volume, so the source keeps its own
            // matter and only loses that volume, as when mixing.
            if (Matter == null)
            {
                Matter = new Matter(matter.Temperature, volume, matter.Density, matter.Phase, matter.SpecificHeat, matter.LatentHeatOfFusion, matter.LatentHeatOfVaporization);
                matter.ChangeVolume(-volume);
            }
            else
                Matter.MixWith(matter, volume);
        }

        /// <summary>
        /// Moves everything: the target adopts or mixes in this matter, then this container is
        /// emptied. Anything beyond the target's capacity is clipped off.
        /// </summary>
        public void PourTo(Container container)
        {
            container?.FillWith(Matter);
            Matter = null;
        }
        
        public void PourTo(Container container, double volume)
        {
            // The source loses only the poured volume and keeps its link to this container.
            container?.FillWith(Matter, volume);
        }

        public void PourOut(double volume)
        {
            if (Matter == null)
                return;
            
            // Pouring out the whole volume or more empties the container.
            if (volume >= Matter.Volume)
            {
                Matter = null;
            }
            else
            {
                Matter.ChangeVolume(-volume);
            }
        }

        public static Container Empty(double volume = 0.2)
        {
            return new Container(volume);
        }
        
        public static Container With(Matter matter, double volume)
        {
            return new Container(matter, volume);
        }
    }
}

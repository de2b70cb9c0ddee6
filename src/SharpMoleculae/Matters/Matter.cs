/*
 * A body of matter with temperature, volume, density and thermal constants, which mixes with other
 * matter by heat balance. Mass follows from volume and density. Any volume change is clipped to
 * the capacity of the linked container. MixWith first sets the new temperature from both masses,
 * then adds the incoming volume.
 */
using System;

namespace SharpMoleculae.Matters
{
    public class Matter
    {
        public double Temperature { get; set; }
        public double Volume { get; set; }
        
        public double Density { get; private set; }
        /// <summary>
        /// Volume × 0.001 × density, rounded to 10 places: 0.1 × 0.001 × 1000 gives 0.1.
        /// </summary>
        public double Mass => Math.Round(Volume * 0.001 * Density, 10);

        public enum Phases
        {
            Solid,
            Liquid,
            Vapor
        }

        public Phases Phase { get; private set; }

        public double LatentHeatOfFusion { get; private set; }
        
        public double LatentHeatOfVaporization { get; private set; }

        public double SpecificHeat { get; private set; }
        
        /// <summary>
        /// Set only by PourIntoContainer, and only when that container holds this matter.
        /// </summary>
        public Container.Container Container { get; private set; }

        public Matter(double temperature = 300, double volume = 0.1, double density = 1000, Phases phase = Phases.Liquid, double specificHeat = 4200, double latentHeatOfFusion = 334000, double latentHeatOfVaporization = 2260000)
        {
            Temperature = temperature;
            Volume = volume;
            Density = density;
            Phase = phase;
            SpecificHeat = specificHeat;
            LatentHeatOfFusion = latentHeatOfFusion;
            LatentHeatOfVaporization = latentHeatOfVaporization;
        }

        public void MixWith(Matter matter)
        {
            // Mixing with null or with itself changes nothing.
            if (matter == null || matter == this)
                return;

            switch (matter.Phase)
            {
                case Phases.Solid:
                    // The solid's latent heat of fusion is taken from the heat total before
                    // dividing; a result below 0 is held at 0.
                    Temperature = ((Mass * SpecificHeat * Temperature) + (matter.Mass * matter.SpecificHeat * matter.Temperature) - (matter.Mass * matter.LatentHeatOfFusion)) / ((Mass * SpecificHeat) + (matter.Mass * matter.SpecificHeat));

                    if (Temperature < 0)
                        Temperature = 0;
                    break;
                case Phases.Liquid:
                    // Mean weighted by heat capacity: equal masses and specific heats at 300 and
                    // 340 give 320.
                    Temperature = ((Mass * SpecificHeat * Temperature) + (matter.Mass * matter.SpecificHeat * matter.Temperature)) / ((Mass * SpecificHeat) + (matter.Mass * matter.SpecificHeat));
                    break;
                case Phases.Vapor:
                    throw new NotSupportedException("Mixing with vapor is not supported.");
                default:
                    throw new ArgumentOutOfRangeException(nameof(matter));
            }

            // Volume is added only after the temperature has used the old Mass, so both sides are
            // weighed as they were before mixing.
            ChangeVolume(matter.Volume);
        }

        /// <summary>
        /// Mixes in a copy holding just that volume of the source, then takes that volume from the
        /// source. Asking for more than the source has mixes all of it instead; Container.FillWith
        /// clamps first, so from there this branch is never taken.
        /// </summary>
        public void MixWith(Matter matter, double volume)
        {
            if (volume > matter.Volume)
            {
                MixWith(matter);
                return;
            }
            
            Matter mixingFraction = new Matter(matter.Temperature, volume, matter.Density, matter.Phase, matter.SpecificHeat, matter.LatentHeatOfFusion, matter.LatentHeatOfVaporization); 

            MixWith(mixingFraction);
            
            matter.ChangeVolume(-volume);
        }

        public void ChangeVolume(double volume)
        {
            Volume += volume;
            
            // A result below zero is set to 0.00001 rather than 0.
            if(Volume < 0)
                Volume = 0.00001;
            
            PourOutOfContainer();
        }

        public void SetVolume(double volume)
        {
            Volume = volume;
            PourOutOfContainer();
        }

        public void PourOutOfContainer()
        {
            if (Container == null)
                return;
            
            // Clips to the linked container's capacity; without a container the volume has no
            // upper bound.
            if(Volume > Container.Volume)
                Volume = Container.Volume;
        }

        public void PourIntoContainer(Container.Container container)
        {
            // Links only when the container really holds this matter, but clips against the
            // current link either way.
            if(container.Matter == this)
                Container = container;
            PourOutOfContainer();
        }

        public void SetPhase(Phases phase)
        {
            Phase = phase;
        }
    }
}

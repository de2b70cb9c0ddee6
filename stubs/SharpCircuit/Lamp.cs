// Stand-in for the SharpCircuit library: an incandescent lamp between leadIn and leadOut.
// Written from the callers in src/ only; it is not the published library.
// The filament's resistance is nom_v^2 / nom_pow at NominalTemp and proportional to its
// temperature (kelvin). Each tick the temperature moves toward the steady temperature of the
// power it takes (radiated power ~ T^4, so T_ss^4 - T_room^4 grows with the power), with time
// constant warmTime while heating and coolTime while cooling (seconds).
using System;

namespace SharpCircuit
{
    public class Lamp : CircuitElement
    {
        private const double RoomTemp = 300;
        private const double NominalTemp = 2800;

        public double nom_pow = 100;
        public double nom_v = 120;
        public double warmTime = 0.4;
        public double coolTime = 0.4;
        public double temp = RoomTemp;

        public Lamp() : base(2)
        {
        }

        public Circuit.Lead leadIn => leads[0];
        public Circuit.Lead leadOut => leads[1];

        private double Resistance => nom_v * nom_v / nom_pow * temp / NominalTemp;

        internal override void stamp(Circuit c)
        {
            c.stampConductance(nodes[0], nodes[1], 1.0 / Resistance);
        }

        internal override void commit(Circuit c)
        {
            double v = volts[0] - volts[1];
            double r = Resistance;
            current = v / r;
            double power = v * v / r;

            double room4 = Math.Pow(RoomTemp, 4);
            double steady = Math.Pow(room4 + (Math.Pow(NominalTemp, 4) - room4) * power / nom_pow, 0.25);
            double tau = steady > temp ? warmTime : coolTime;
            if (tau <= 0)
                temp = steady;
            else
                temp += (steady - temp) * (1 - Math.Exp(-c.timeStep / tau));
        }

        public override void reset()
        {
            base.reset();
            temp = RoomTemp;
        }
    }
}

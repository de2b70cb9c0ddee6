// Stand-in for the SharpCircuit library: a resistor between leadIn and leadOut.
// Written from the callers in src/ only; it is not the published library.
using System;

namespace SharpCircuit
{
    public class Resistor : CircuitElement
    {
        // Ohms; may be changed while the circuit runs. Values at or below zero count as 1 nΩ.
        public double resistance;

        public Resistor() : this(100)
        {
        }

        public Resistor(double r) : base(2)
        {
            resistance = r;
        }

        public Circuit.Lead leadIn => leads[0];
        public Circuit.Lead leadOut => leads[1];

        private double Conductance => 1.0 / Math.Max(resistance, 1e-9);

        internal override void stamp(Circuit c)
        {
            c.stampConductance(nodes[0], nodes[1], Conductance);
        }

        internal override void commit(Circuit c)
        {
            current = (volts[0] - volts[1]) * Conductance;
        }
    }
}

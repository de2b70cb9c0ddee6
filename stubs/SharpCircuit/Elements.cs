// Stand-in for the SharpCircuit library: the circuit elements. Lead i of an element is leads[i];
// after a tick volts[i] holds the voltage of that lead's node (from the reference node) and
// current the current through the element from its first lead to its last (amperes).
using System;

namespace SharpCircuit
{
    public interface ICircuitElement
    {
        // Clears the element's state (currents, voltages, temperature) back to a cold start.
        void reset();
    }

    public abstract class CircuitElement : ICircuitElement
    {
        internal readonly Circuit.Lead[] leads;
        internal readonly int[] nodes;
        internal readonly double[] volts;
        internal double current;
        // Column of this element's branch current in the matrix, for voltage-source-like elements.
        internal int branch = -1;

        protected CircuitElement(int leadCount)
        {
            leads = new Circuit.Lead[leadCount];
            nodes = new int[leadCount];
            volts = new double[leadCount];
            for (int i = 0; i < leadCount; i++)
                leads[i] = new Circuit.Lead(this, i);
        }

        public Circuit.Lead leadIn => leads[0];
        public Circuit.Lead leadOut => leads[leads.Length - 1];

        // True for a branch that fixes V(lead 0) - V(lead 1) (sources, wires); it stamps that itself.
        internal virtual bool isVoltageSource => false;

        // True for a lead tied to the circuit's ground node.
        internal virtual bool isGroundLead(int i) => false;

        // Adds the element's terms to the circuit's matrix for the coming tick.
        internal virtual void stamp(Circuit c) { }

        // Reads the solved state back after a tick (volts are already set).
        internal virtual void commit(Circuit c) { }

        public double getLeadVoltage(int i) => volts[i];

        public double getVoltageDelta() => volts[0] - volts[volts.Length - 1];

        public double getCurrent() => current;

        public virtual void reset()
        {
            Array.Clear(volts);
            current = 0;
        }
    }

    /// <summary>A resistor; values at or below zero count as 1 nΩ.</summary>
    public class Resistor : CircuitElement
    {
        public double resistance;

        public Resistor() : this(100) { }

        public Resistor(double r) : base(2) { resistance = r; }

        private double Conductance => 1.0 / Math.Max(resistance, 1e-9);

        internal override void stamp(Circuit c) => c.stampConductance(nodes[0], nodes[1], Conductance);

        internal override void commit(Circuit c) => current = (volts[0] - volts[1]) * Conductance;
    }

    /// <summary>An ideal wire, solved as a 0 V source so its current is known.</summary>
    public class Wire : CircuitElement
    {
        public Wire() : base(2) { }

        internal override bool isVoltageSource => true;

        internal override void stamp(Circuit c) => c.stampVoltageSource(nodes[0], nodes[1], branch, 0);
    }

    /// <summary>An ideal DC source: V(leadPos) - V(leadNeg) = maxVoltage.</summary>
    public class DCVoltageSource : CircuitElement
    {
        public double maxVoltage = 5;

        public DCVoltageSource() : base(2) { }

        public Circuit.Lead leadPos => leads[0];
        public Circuit.Lead leadNeg => leads[1];

        internal override bool isVoltageSource => true;

        internal override void stamp(Circuit c) => c.stampVoltageSource(nodes[0], nodes[1], branch, maxVoltage);
    }

    /// <summary>Ties the node of its one lead to ground (0 V).</summary>
    public class Ground : CircuitElement
    {
        public Ground() : base(1) { }

        internal override bool isGroundLead(int i) => true;
    }

    /// <summary>A one-lead voltage rail; the program only names it (a field of CircuitTest), so it
    /// carries no behaviour of its own.</summary>
    public class VoltageInput : CircuitElement
    {
        public VoltageInput() : base(1) { }
    }

    /// <summary>An inductor, by backward Euler per tick: i = i_prev + (dt / L) * v, stamped as a
    /// conductance dt/L in parallel with the fixed current i_prev.</summary>
    public class InductorElm : CircuitElement
    {
        public double inductance;
        private double _previous;

        public InductorElm(double inductance) : base(2) { this.inductance = inductance; }

        internal override void stamp(Circuit c)
        {
            _previous = current;
            c.stampConductance(nodes[0], nodes[1], Circuit.TimeStep / inductance);
            c.stampCurrentSource(nodes[0], nodes[1], _previous);
        }

        internal override void commit(Circuit c) => current = _previous + Circuit.TimeStep / inductance * (volts[0] - volts[1]);
    }

    /// <summary>An incandescent lamp. The filament's resistance is nom_v^2 / nom_pow at NominalTemp
    /// and proportional to its temperature (kelvin). Each tick the temperature moves toward the
    /// steady temperature of the power it takes (radiated power ~ T^4), with time constant
    /// warmTime while heating and coolTime while cooling (seconds).</summary>
    public class Lamp : CircuitElement
    {
        private const double RoomTemp = 300;
        private const double NominalTemp = 2800;

        public double nom_pow = 100;
        public double nom_v = 120;
        public double warmTime = 0.4;
        public double coolTime = 0.4;
        public double temp = RoomTemp;

        public Lamp() : base(2) { }

        private double Resistance => nom_v * nom_v / nom_pow * temp / NominalTemp;

        internal override void stamp(Circuit c) => c.stampConductance(nodes[0], nodes[1], 1.0 / Resistance);

        internal override void commit(Circuit c)
        {
            double v = volts[0] - volts[1];
            double r = Resistance;
            current = v / r;
            double room4 = Math.Pow(RoomTemp, 4);
            double steady = Math.Pow(room4 + (Math.Pow(NominalTemp, 4) - room4) * v * v / r / nom_pow, 0.25);
            double tau = steady > temp ? warmTime : coolTime;
            temp = tau <= 0 ? steady : temp + (steady - temp) * (1 - Math.Exp(-Circuit.TimeStep / tau));
        }

        public override void reset()
        {
            base.reset();
            temp = RoomTemp;
        }
    }
}

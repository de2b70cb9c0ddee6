// Stand-in for the SharpCircuit library: the element contract and the shared base of its elements.
// Written from the callers in src/ only; it is not the published library.
namespace SharpCircuit
{
    public interface ICircuitElement
    {
        // Clears the element's state (currents, voltages, temperature) back to a cold start.
        void reset();
    }

    // Base of every element. Lead i of an element is leads[i]; after a tick volts[i] holds the
    // voltage of that lead's node, measured from the circuit's reference node.
    public abstract class CircuitElement : ICircuitElement
    {
        internal readonly Circuit.Lead[] leads;
        internal readonly int[] nodes;
        internal readonly double[] volts;

        // Current through the element from lead 0 to lead 1 (amperes), as of the last tick.
        internal double current;

        // Row of this element's branch current in the matrix, for voltage-source-like elements.
        internal int branch = -1;

        protected CircuitElement(int leadCount)
        {
            leads = new Circuit.Lead[leadCount];
            nodes = new int[leadCount];
            volts = new double[leadCount];
            for (int i = 0; i < leadCount; i++)
                leads[i] = new Circuit.Lead(this, i);
        }

        // True for a branch that fixes V(lead 0) - V(lead 1) (sources, wires); it stamps that itself.
        internal virtual bool isVoltageSource => false;

        // True for a lead that is tied to the circuit's ground node.
        internal virtual bool isGroundLead(int i) => false;

        // Adds the element's terms to the circuit's matrix for the coming tick.
        internal virtual void stamp(Circuit c)
        {
        }

        // Reads the solved state back after a tick (volts are already set).
        internal virtual void commit(Circuit c)
        {
        }

        public double getLeadVoltage(int i)
        {
            return volts[i];
        }

        public double getVoltageDelta()
        {
            return volts[0] - volts[volts.Length - 1];
        }

        public double getCurrent()
        {
            return current;
        }

        public virtual void reset()
        {
            for (int i = 0; i < volts.Length; i++)
                volts[i] = 0;
            current = 0;
        }
    }
}

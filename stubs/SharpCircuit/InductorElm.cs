// Stand-in for the SharpCircuit library: an inductor between leadIn and leadOut.
// Written from the callers in src/ only; it is not the published library.
// Backward Euler per tick: i = i_prev + (dt / L) * v, stamped as a conductance dt/L in parallel
// with the fixed current i_prev.
namespace SharpCircuit
{
    public class InductorElm : CircuitElement
    {
        // Henries; may be changed while the circuit runs.
        public double inductance;

        private double _previous;

        public InductorElm(double inductance) : base(2)
        {
            this.inductance = inductance;
        }

        public Circuit.Lead leadIn => leads[0];
        public Circuit.Lead leadOut => leads[1];

        internal override void stamp(Circuit c)
        {
            _previous = current;
            c.stampConductance(nodes[0], nodes[1], c.timeStep / inductance);
            c.stampCurrentSource(nodes[0], nodes[1], _previous);
        }

        internal override void commit(Circuit c)
        {
            current = _previous + c.timeStep / inductance * (volts[0] - volts[1]);
        }
    }
}

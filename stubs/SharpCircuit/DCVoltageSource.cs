// Stand-in for the SharpCircuit library: an ideal DC source, V(leadPos) - V(leadNeg) = maxVoltage.
// Written from the callers in src/ only; it is not the published library.
namespace SharpCircuit
{
    public class DCVoltageSource : CircuitElement
    {
        // Volts; may be changed while the circuit runs.
        public double maxVoltage = 5;

        public DCVoltageSource() : base(2)
        {
        }

        public Circuit.Lead leadPos => leads[0];
        public Circuit.Lead leadNeg => leads[1];

        internal override bool isVoltageSource => true;

        internal override void stamp(Circuit c)
        {
            c.stampVoltageSource(nodes[0], nodes[1], branch, maxVoltage);
        }
    }
}

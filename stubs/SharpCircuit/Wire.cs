// Stand-in for the SharpCircuit library: an ideal wire between leadIn and leadOut.
// Written from the callers in src/ only; it is not the published library.
// It is solved as a 0 V source, so its current (from leadIn to leadOut) is known.
namespace SharpCircuit
{
    public class Wire : CircuitElement
    {
        public Wire() : base(2)
        {
        }

        public Circuit.Lead leadIn => leads[0];
        public Circuit.Lead leadOut => leads[1];

        internal override bool isVoltageSource => true;

        internal override void stamp(Circuit c)
        {
            c.stampVoltageSource(nodes[0], nodes[1], branch, 0);
        }
    }
}

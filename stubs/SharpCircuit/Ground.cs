// Stand-in for the SharpCircuit library: ties the node of its one lead to ground (0 V).
// Written from the callers in src/ only; it is not the published library.
namespace SharpCircuit
{
    public class Ground : CircuitElement
    {
        public Ground() : base(1)
        {
        }

        public Circuit.Lead leadIn => leads[0];

        internal override bool isGroundLead(int i) => true;
    }
}

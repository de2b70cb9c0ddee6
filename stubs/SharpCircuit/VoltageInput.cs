// Stand-in for the SharpCircuit library: a one-lead voltage rail, V(leadPos) = maxVoltage above ground.
// Written from the callers in src/ only (CircuitTest declares one); it is not the published library.
namespace SharpCircuit
{
    public class VoltageInput : CircuitElement
    {
        public double maxVoltage = 5;

        // Lead 1 is internal and tied to ground.
        public VoltageInput() : base(2)
        {
        }

        public Circuit.Lead leadPos => leads[0];

        internal override bool isGroundLead(int i) => i == 1;

        internal override bool isVoltageSource => true;

        internal override void stamp(Circuit c)
        {
            c.stampVoltageSource(nodes[0], nodes[1], branch, maxVoltage);
        }
    }
}

/*
 * Builds a circuit holding one resistor whose input lead is tied to ground. Each frame it logs the
 * resistor's voltage and current before stepping, so every log shows the state left by the
 * previous tick.
 */
using UnityEngine;
using SharpCircuit;
using UnityEngine.UI;
public class CircuitTest : MonoBehaviour
{

    SharpCircuit.Circuit c;

    VoltageInput _voltageSource;
    Resistor _resistor;
    SharpCircuit.Ground _g;
    // Start is called before the first frame update
    void Start()
    {
        
         c = new Circuit();
        
	    _resistor = c.Create<Resistor>();
	    _g =  c.Create<SharpCircuit.Ground>();
	    
	     c.Connect(_resistor.leadIn,_g.leadIn);
    }

    // Update is called once per frame
    void Update()
    {
	    Debug.Log("voltage: " + _resistor.getVoltageDelta());
        Debug.Log("current: " + _resistor.getCurrent());
        c.doTick();
	    c.needAnalyze();

    }

    
}

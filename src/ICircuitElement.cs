/*
 * Contract for objects that create a SharpCircuit element, hold an id for it, and add it to a
 * circuit passed by reference.
 */
using SharpCircuit;
using UnityEngine;

public interface ICircuitElement
{
    int CircuitElementId { get; set; }
    
    void CreateCircuitElement();
    void AddCircuitElementTo(ref Circuit circuit);
}

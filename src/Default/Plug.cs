/*
 * Plug marks a GameObject with a circuit element id and lead, and Init makes sure the object has a
 * kinematic Rigidbody. PlugComparer treats two plugs as equal when their element id, lead index
 * and lead element hash all match.
 */
using SharpCircuit;
using UnityEngine;

namespace Default
{
    [System.Serializable]
    public class Plug : MonoBehaviour
    {
        public int CircuitElementId { get; set; }
        public Circuit.Lead Lead { get; set; }

        public void Init(int circuitElementId, Circuit.Lead lead)
        {
            CircuitElementId = circuitElementId;
            Lead = lead;

            // Skips adding another Rigidbody when a kinematic one already exists; a non-kinematic
            // one is made kinematic.
            if (gameObject.GetComponent<Rigidbody>() && gameObject.GetComponent<Rigidbody>().isKinematic)
            {
                return;
            }

            (gameObject.GetComponent<Rigidbody>() ? gameObject.GetComponent<Rigidbody>() : gameObject.AddComponent<Rigidbody>()).isKinematic = true;
        }
    }
    
    
    public class PlugComparer : System.Collections.Generic.IEqualityComparer<Plug>
    {
        public bool Equals(Plug x, Plug y)
        {
            if (ReferenceEquals(x, y)) return true;

            if (x is null || y is null) return false;
                
            // The lead's element is compared by hash code rather than by the element itself.
            return x.CircuitElementId == y.CircuitElementId && x.Lead.ndx == y.Lead.ndx && x.Lead.elem.GetHashCode() == y.Lead.elem.GetHashCode();
        }
        
        public int GetHashCode(Plug plug)
        {
            // Sums the same three values Equals compares, so equal plugs hash alike; for example,
            // id 3, lead index 1 and element hash 100 give 104. Int addition is unchecked by
            // default, so large sums wrap instead of throwing.
            return plug.CircuitElementId + plug.Lead.ndx + plug.Lead.elem.GetHashCode();
        }
    }
}

/*
 * Wraps one fixed circuit resistor, with its two plugs mapped to the resistor's two leads.
 */
using System.Collections.Generic;
using SharpCircuit;
using UnityEngine;
using UnityEngine.Serialization;

namespace Items.Electricity
{
	public class Resistor : Default.ItemBase, ICircuitElement
	{
		public GameObject GoPlus;
		public GameObject GoMinus;

		/// <summary>
		/// Keeps values saved under the older field name when scenes or prefabs load.
		/// </summary>
		[FormerlySerializedAs("_resistance")] [SerializeField]
		private float resistance;
		private SharpCircuit.Resistor _r;

		public override void Initialize()
		{
			CircuitElementId = gameObject.GetInstanceID();
			CreateCircuitElement();
		}

		public int CircuitElementId { get; set; }

		public void CreateCircuitElement()
		{
			GoPlus.AddComponent<Default.Plug>();
			GoMinus.AddComponent<Default.Plug>();
			// The value is read only here, so later inspector edits do not reach the built
			// resistor.
			_r = new SharpCircuit.Resistor(resistance);
			var plugToLead = new Dictionary<GameObject, SharpCircuit.Circuit.Lead>
			{
				{ GoPlus, _r.leadIn },
				{ GoMinus, _r.leadOut }
			};
			foreach (var plug in plugToLead)
				plug.Key.GetComponent<Default.Plug>().Init(CircuitElementId, plug.Value);
		}

		public void AddCircuitElementTo(ref SharpCircuit.Circuit circuit)
		{
			circuit.AddElement(_r);
		}
	}
}

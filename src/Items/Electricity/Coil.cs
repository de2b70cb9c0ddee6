/*
 * Models a coil as a series chain of an inductor, a 1 ohm resistor and a DC voltage source, with
 * plugs on the two outer ends. The source stays at 0 V until other code ramps its maxVoltage, so
 * it can act as an induced voltage. The inductor's inductance and current, the end points and the
 * field collider are all exposed for other items to read or adjust.
 */
using System.Collections.Generic;
using SharpCircuit;
using UnityEngine;

namespace Items.Electricity
{
	public class Coil : Default.ItemBase, ICircuitElement
	{
		public Transform Point1;
		public Transform Point2;

		public Collider field;

		public GameObject GoPlus;
		public GameObject GoMinus;


		/// <summary>
		/// Inductor whose current and inductance are read and changed through the Inductor
		/// property.
		/// </summary>
		private InductorElm _l;
		/// <summary>
		/// Series source that adds voltage to the loop only while its maxVoltage is non-zero.
		/// </summary>
		private DCVoltageSource _dcVoltageSource;
		private SharpCircuit.Resistor _r;

		/// <summary>
		/// Base inductance of 40 nH; the Inductance property always returns this value, not the
		/// live one.
		/// </summary>
		[SerializeField] private float inductance = 40e-9f;


		public override void Initialize()
		{
			CircuitElementId = gameObject.GetInstanceID();
			CreateCircuitElement();
		}

		public int CircuitElementId { get; set; }

		public InductorElm Inductor => _l;

		public DCVoltageSource DCVoltageSource => _dcVoltageSource;

		public float Inductance => inductance;


		public override void EnableSimulation()
		{
			base.EnableSimulation();
			// Clears any voltage left on the source so a new simulation starts with no induced
			// drive.
			_dcVoltageSource.maxVoltage = 0d;
		}

		public void CreateCircuitElement()
		{
			GoPlus.AddComponent<Default.Plug>();
			GoMinus.AddComponent<Default.Plug>();
			_l = new InductorElm(inductance);
			_dcVoltageSource = new DCVoltageSource { maxVoltage = 0d };
			_r = new SharpCircuit.Resistor(1);
			var plugToLead = new Dictionary<GameObject, SharpCircuit.Circuit.Lead>
			{
				{ GoPlus, _l.leadIn },
				{ GoMinus, _dcVoltageSource.leadPos }
			};
			foreach (var plug in plugToLead)
				plug.Key.GetComponent<Default.Plug>().Init(CircuitElementId, plug.Value);
		}

		public void AddCircuitElementTo(ref SharpCircuit.Circuit circuit)
		{
			circuit.AddElement(_l);
			circuit.AddElement(_dcVoltageSource);
			circuit.AddElement(_r);
			// Internal wiring of plus plug → inductor → resistor → source → minus plug; only the
			// two outer leads have plugs, so these links must be made here.
			circuit.Connect(_l.leadOut, _r.leadIn);
			circuit.Connect(_r.leadOut, _dcVoltageSource.leadNeg);
		}
	}
}

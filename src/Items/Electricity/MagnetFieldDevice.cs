/*
 * Represents a field device as a 0.01 ohm circuit resistor whose glow shows the voltage it has
 * reached. During simulation each frame maps the voltage at one lead onto a material's
 * _OpacityLevel. Stopping the simulation resets the glow to zero.
 */
using System.Collections.Generic;
using SharpCircuit;
using UnityEngine;

namespace Items.Electricity
{
	public class MagnetFieldDevice : Default.ItemBase, ICircuitElement
	{
		[SerializeField] private float inductance = 0.4e-3f;
		[SerializeField] private float resistance = 0.01f;
		private Material magnettMtl;

		public GameObject GoPlus;
		public GameObject GoMinus;


		private SharpCircuit.Resistor _r;

		public override void Initialize()
		{
			CircuitElementId = gameObject.GetInstanceID();
			// Keeps one material from the first renderer so Update can drive its opacity.
			magnettMtl = itemData.MeshRenderers[0].materials[5];
			CreateCircuitElement();
		}

		private void Update()
		{
			if (IsEnableSimulation)
			{
				// Opacity is |voltage| / 12, clamped to 0–1: for example 6 V gives 0.5 and 12 V or
				// more gives 1.
				var t = Mathf.Clamp01(Mathf.Abs((float)_r.getLeadVoltage(1)) / 12f);
				// Taking the maximum means the glow never dims during a run; it only returns to 0
				// in DisableSimulation.
				t = Mathf.Max(t, magnettMtl.GetFloat("_OpacityLevel"));
				magnettMtl.SetFloat("_OpacityLevel", t);
			}
		}

		public override void EnableSimulation()
		{
			IsEnableSimulation = true;
		}

		public override void DisableSimulation()
		{
			IsEnableSimulation = false;
			magnettMtl.SetFloat("_OpacityLevel", 0);
		}

		public int CircuitElementId { get; set; }

		public void CreateCircuitElement()
		{
			GoPlus.AddComponent<Default.Plug>();
			GoMinus.AddComponent<Default.Plug>();
			// Resistance is taken from the serialized field once, when the element is built.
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

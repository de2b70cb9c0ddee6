/*
 * Models a variable resistor whose slider sets both the circuit resistance and a sliding contact's
 * position. Initialize builds the resistor before calling SetResistance, which writes to it, so
 * that order is required. Values are floored at 1e-6 ohm before they reach the circuit.
 */
using System.Collections.Generic;
using SharpCircuit;
using UnityEngine;
using Localization;

namespace Items.Electricity
{
	public class Rheostat : Default.ItemBase, ICircuitElement
	{
		public GameObject GoPlus;
		public GameObject GoMinus;

		public GameObject MovingPart;

		[SerializeField] private float resistance;
		private SharpCircuit.Resistor _r;

		public override void Initialize()
		{
			CircuitElementId = gameObject.GetInstanceID();
			CreateCircuitElement();
			// Applies the floor and places the contact for the starting value.
			SetResistance(Resistance);
		}

		public override void EnableSimulation()
		{
			itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(true);
		}

		public override void DisableSimulation()
		{
			itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(false);
		}


		public override List<IItemAction> GetInventoryActions()
		{
			var resistText = LocalizationSettings.GetLocalizedString(5023);
			var unitText = LocalizationSettings.GetLocalizedString(5040);
			var acts = new List<IItemAction>();
			acts.Add(new SliderItemFactory(new[] { resistText, unitText }, SetResistance,
				new SliderSettings(resistance, 0, 8f)));
			InventoryAct = acts;
			return InventoryAct;
		}

		private void SetResistance(float value)
		{
			// Maps 0–8 onto about ±0.056 along x: 0 gives −0.056, 4 gives 0 and 8 gives 0.056.
			MovingPart.transform.localPosition = new Vector3((value - 4) / 71.4f, 0, 0);
			resistance = value;
			_r.resistance = Resistance;
		}


		/// <summary>
		/// A slider at 0 still gives the circuit 0.000001 ohm rather than zero.
		/// </summary>
		private float Resistance => Mathf.Max(0.000001f, resistance);

		public int CircuitElementId { get; set; }

		public void CreateCircuitElement()
		{
			GoPlus.AddComponent<Default.Plug>();
			GoMinus.AddComponent<Default.Plug>();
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

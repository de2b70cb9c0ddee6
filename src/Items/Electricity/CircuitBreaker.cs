/*
 * Models a switch as a single circuit resistor that is either almost zero or enormous, and rotates
 * a lever to match. Initialize records the lever's resting angle and builds the resistor and its
 * two plugs, so it must run before any toggle. The inventory toggle runs CorSetState, which
 * updates the stored state, the resistance and the lever together.
 */
using System.Collections;
using System.Collections.Generic;
using SharpCircuit;
using UnityEngine;
using Localization;

namespace Items.Electricity
{
	public class CircuitBreaker : Default.ItemBase, ICircuitElement
	{
		private float _startRot;

		public GameObject GoPlus;
		public GameObject GoMinus;

		public GameObject MovingPart;

		private SharpCircuit.Resistor _r;

		/// <summary>
		/// Closed-state resistance: small enough that the breaker conducts almost like a wire.
		/// </summary>
		private const float OnRefVal = 0.0001f;
		/// <summary>
		/// Open-state resistance: with 12 V across it, current is 12 / 1e15 = 1.2e-14 A,
		/// effectively none.
		/// </summary>
		private const float OffRefVal = 1e15f;

		private bool _isOn;


		public override void Initialize()
		{
			CircuitElementId = gameObject.GetInstanceID();
			// This z angle is the off pose that CorSetState returns the lever to.
			_startRot = MovingPart.transform.localEulerAngles.z;
			CreateCircuitElement();
		}

		public override List<IItemAction> GetInventoryActions()
		{
			var on = LocalizationSettings.GetLocalizedString(5007);
			var off = LocalizationSettings.GetLocalizedString(5008);
			InventoryAct = new List<IItemAction>();
			// The toggle starts at _isOn, so a rebuilt menu shows the current state; the list is
			// recreated on every call.
			InventoryAct.Add(new ToggleItemFactory(new[] { on, off }, v =>
			{
				// Stopping earlier coroutines means that with rapid toggles only the last
				// requested state is applied.
				StopAllCoroutines();
				StartCoroutine(CorSetState(v));
			}, _isOn));
			return InventoryAct;
		}

		public override void EnableSimulation()
		{
			IsEnableSimulation = true;
			itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(true);
		}

		public override void DisableSimulation()
		{
			IsEnableSimulation = false;
			itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(false);
		}

		private IEnumerator CorSetState(bool value)
		{
			_isOn = value;
			_r.resistance = _isOn ? OnRefVal : OffRefVal;
			// On turns the lever to z = 0 and off restores the recorded angle; x and y are kept.
			var z = value ? 0f : _startRot;
			var rot = MovingPart.transform.localRotation;
			rot = Quaternion.Euler(rot.eulerAngles.x, rot.eulerAngles.y, z);
			MovingPart.transform.localRotation = rot;
			yield return null;
		}


		public int CircuitElementId { get; set; }

		public void CreateCircuitElement()
		{
			GoPlus.AddComponent<Default.Plug>();
			GoMinus.AddComponent<Default.Plug>();
			// The resistor starts in whatever state _isOn holds when the element is built.
			_r = new SharpCircuit.Resistor(_isOn ? OnRefVal : OffRefVal);
			var plugToLead = new Dictionary<GameObject, SharpCircuit.Circuit.Lead>
			{
				{ GoPlus, _r.leadIn },
				{ GoMinus, _r.leadOut }
			};
			// Each plug is given this element's id and its lead: GoPlus to leadIn, GoMinus to
			// leadOut.
			foreach (var plug in plugToLead) plug.Key.GetComponent<Default.Plug>().Init(CircuitElementId, plug.Value);
		}

		public void AddCircuitElementTo(ref SharpCircuit.Circuit circuit)
		{
			circuit.AddElement(_r);
		}
	}
}

/*
 * Moves a bar magnet into or out of a coil and, while it moves, sends a brief voltage pulse
 * through the coil's series source. Menu buttons call MoveStates, which finds the coil if needed
 * and starts CorMoveStates. That coroutine launches a position tween and a voltage pulse in
 * parallel and sets whether the magnet now counts as inside. Pushing in gives a negative pulse and
 * pulling out a positive one, fast moves give larger pulses, and the polarity toggle flips the
 * sign of every pulse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Localization;

namespace Items.Electricity
{
	public class Magnet : Default.ItemBase
	{
		private Vector3 _startPos;
		private Vector3 _endPos;
		private MilliAmmeter _milliAmmeter;

		private bool _isInsideCoil;
		/// <summary>
		/// Flipped on every polarity toggle; when true, pulses keep their sign, and when false they
		/// are inverted.
		/// </summary>
		private bool _isPolar;

		private Coil _coil;

		public override void Initialize()
		{
			_startPos = new Vector3(0.11f, 0, 0);
			_endPos = Vector3.zero;
		}

		public override List<IItemAction> GetInventoryActions()
		{
			InventoryAct = new List<IItemAction>();
			var onState = LocalizationSettings.GetLocalizedString(5018);
			var offState = LocalizationSettings.GetLocalizedString(5037);

			var pushInQuickly = LocalizationSettings.GetLocalizedString(5049);
			var pushInSlowly = LocalizationSettings.GetLocalizedString(5056);
			var pullOutQuickly = LocalizationSettings.GetLocalizedString(5063);
			var pullOutSlowly = LocalizationSettings.GetLocalizedString(5066);

			InventoryAct.Add(new ToggleItemFactory(new[] { offState, onState }, ChangeDirMagnet, _isPolar));

			// Only the moves that make sense from the current side are offered: push while
			// outside, pull while inside.
			if (!_isInsideCoil)
			{
				InventoryAct.Add(new ButtonItemFactory(pushInSlowly, () =>
				{
					MoveStates(0);
				}));
				InventoryAct.Add(new ButtonItemFactory(pushInQuickly, () =>
				{
					MoveStates(1);
				}));
			}

			if (_isInsideCoil)
			{
				InventoryAct.Add(new ButtonItemFactory(pullOutSlowly, () =>
				{
					MoveStates(2);
				}));
				InventoryAct.Add(new ButtonItemFactory(pullOutQuickly, () =>
				{
					MoveStates(3);
				}));
			}

			print(_isInsideCoil);

			return InventoryAct;
		}

		public override void TunePosition(Vector3 position)
		{
			SetPositionToObjects(_startPos);
		}

		public override void MakeJoint()
		{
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

		private void MoveStates(int indexState)
		{
			// The coil is looked up lazily on the first move and kept afterward; if the lookup
			// fails, only the movement runs.
			if (_coil == null)
			{
				var itemBase = itemData.CreatedInventory.GetInventory(50);
				if (itemBase != null) _coil = itemBase as Coil;
			}

			StopAllCoroutines();
			StartCoroutine(CorMoveStates(indexState));
		}

		private IEnumerator CorMoveStates(int indexState)
		{
			var step1 = 0.005f;
			var step2 = 0.025f;
			// The inside flag changes when a push starts, not when it arrives, so a menu rebuilt
			// mid-move already offers pulling out.
			_isInsideCoil = false;
			// Clears any movement or pulse coroutines from an earlier press before the new pair
			// starts.
			StopAllCoroutines();
			switch (indexState)
			{
				case 0:
					StartCoroutine(CorSetMilliAmmeter(-0.002f, step1));
					StartCoroutine(CorMoveState(_endPos, step1));
					_isInsideCoil = true;
					break;
				case 1:
					StartCoroutine(CorSetMilliAmmeter(-0.005f, step2));
					StartCoroutine(CorMoveState(_endPos, step2));
					_isInsideCoil = true;
					break;
				case 2:
					StartCoroutine(CorSetMilliAmmeter(0.002f, step1));
					StartCoroutine(CorMoveState(_startPos, step1));
					break;
				case 3:
					StartCoroutine(CorSetMilliAmmeter(0.005f, step2));
					StartCoroutine(CorMoveState(_startPos, step2));
					break;
				case 4: // do nothing
					break;
			}

			yield return null;
		}

		private IEnumerator CorMoveState(Vector3 target, float step)
		{
			var increment = 0f;
			// The lerp factor grows by step each frame and reaches 1 after 1/step frames: 200
			// frames for a slow move and 40 for a fast one.
			while (increment < 1)
			{
				itemData.Transform.localPosition = Vector3.Lerp(itemData.Transform.localPosition, target, increment);
				increment += step;
				yield return null;
			}
		}

		private void ChangeDirMagnet(bool value)
		{
			var angle = value ? 180 : 0;
			// The flag flips on each call, while the rotation follows value: 180° about the
			// magnet's up for true and 0° for false.
			_isPolar = !_isPolar;
			itemData.Transform.localRotation = Quaternion.AngleAxis(angle, itemData.Transform.up);
		}


		private IEnumerator CorSetMilliAmmeter(float value, float step)
		{
			// Outside simulation, or with no coil, no voltage is applied.
			if (!IsEnableSimulation) yield break;
			if (_coil == null) yield break;
			var increment = 0f;
			var current = 0f;
			var sign = -1;
			if (_isPolar) sign = 1;
			// The rise uses twice the step and the decay half of it, so with step 0.005 the peak
			// is reached within 100 frames and fades over up to 400; with step 0.025 these are 20
			// and 80.
			while (!Mathf.Approximately(current, value))
			{
				current = Mathf.Lerp(current, value, increment);
				_coil.DCVoltageSource.maxVoltage = sign * current;
				increment += step * 2f;
				yield return null;
			}

			increment = 0;
			while (!Mathf.Approximately(current, 0))
			{
				current = Mathf.Lerp(current, 0, increment);
				_coil.DCVoltageSource.maxVoltage = sign * current;
				increment += step * 0.5f;
				yield return null;
			}

			// Forces exactly 0 V so no residual drive remains after the pulse.
			_coil.DCVoltageSource.maxVoltage = 0;
		}
	}
}

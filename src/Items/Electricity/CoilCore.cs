/*
 * Models a movable core that raises the parent coil's inductance the further it is slid in along
 * local x. The slider moves it between 0 and MaxPos, and each move recomputes the coil's
 * inductance from its base value. Starting simulation reapplies the current position, and stopping
 * it restores the coil's base inductance.
 */
using System.Collections.Generic;
using UnityEngine;
using Localization;

namespace Items.Electricity
{
	public class CoilCore : Default.ItemBase
	{
		private const float AdditiveInductance = 40e-9f;
		private const float MaxPos = 0.11f;

		public override void TunePosition(Vector3 position)
		{
			// The requested position is ignored; the core always starts at x = MaxPos, where it
			// adds no inductance.
			SetPositionToObjects(new Vector3(MaxPos, 0, 0));
		}

		public override void EnableSimulation()
		{
			itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(true);
			// Reapplies the present x so the coil's inductance matches the core from the first
			// simulated step.
			ChangePosition(itemData.Transform.localPosition.x);
		}

		public override void DisableSimulation()
		{
			itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(false);

			if (ItemParent == null) return;
			// Drops the core's contribution by restoring the coil's base inductance.
			if (ItemParent is Coil coil) coil.Inductor.inductance = coil.Inductance;
		}

		public override List<IItemAction> GetInventoryActions()
		{
			var position = LocalizationSettings.GetLocalizedString(5006);
			var acts = new List<IItemAction>();
			// The slider spans 0 to MaxPos and starts at the core's current x; the second label is
			// empty.
			acts.Add(new SliderItemFactory(new[] { position, "" }, ChangePosition,
				new SliderSettings(itemData.Transform.localPosition.x, 0f, MaxPos)));
			InventoryAct = acts;
			return InventoryAct;
		}


		private void ChangePosition(float value)
		{
			var pos = itemData.Transform.localPosition;
			pos = new Vector3(value, pos.y, pos.z);
			itemData.Transform.localPosition = pos;
			if (ItemParent == null) return;
			// Inductance falls linearly with x: with base 40 nH, x = 0 gives 80 nH, x = 0.055
			// gives 60 nH and x = 0.11 gives 40 nH.
			if (ItemParent is Coil coil) coil.Inductor.inductance = coil.Inductance + (MaxPos - value) / MaxPos *
				AdditiveInductance;
		}
	}
}

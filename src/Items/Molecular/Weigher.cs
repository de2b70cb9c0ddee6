/*
 * Weighing scale whose entity carries a ComponentWeigher, offering a tare button while the
 * simulation runs. Its actions menu is shown or hidden with the simulation state.
 */
using System.Collections.Generic;
using Default;
using Localization;
using Pixeye.Actors;
using Sandbox.Scripts.Actors;
using UnityEngine;

namespace Items.Molecular
{
    public class Weigher : ItemBase, IHasPlaceableArea
    {
        [FoldoutGroup("Setup")]
        public ComponentWeigher componentWeigher;
        
        protected override void Setup()
        {
            entity.Set(componentWeigher);
        }

        /// <summary>
        /// Objects placed on the scale land at its first connector.
        /// </summary>
        public Vector3 PlaceableAreaPosition => itemData.Connectors[0].position;

        public override void Initialize()
        {
            base.Initialize();
            // The scale's game object is also registered with the lab layer after base
            // initialization.
            Layer<LayerLab>.Obj.Init(gameObject);
        }

        public override List<IItemAction> GetInventoryActions()
        {
            var reset = LocalizationSettings.GetLocalizedString(5031);

            // A new list, so reset is the only action and it appears only while simulating.
            InventoryAct = new List<IItemAction>();
            if (IsEnableSimulation == false)
                return InventoryAct;
            InventoryAct.Add(new ButtonItemFactory(reset, SetMassZero));
            return InventoryAct;
        }
        
        public void SetMassZero()
        {
            // Tare stores the negated current mass as the offset: a reading of 0.3 gives an offset
            // of -0.3.
            entity.ComponentWeigher().Offset = -entity.ComponentWeigher().CurrentMass;
        }

        public override void EnableSimulation()
        { 
            base.EnableSimulation();
            itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(true);
        }

        public override void DisableSimulation()
        {
            base.DisableSimulation();
            itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(false);
        }
    }
}

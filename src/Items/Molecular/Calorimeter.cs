/*
 * Calorimeter vessel for molecular experiments, holding a 0.5-capacity container and offering
 * experiment-specific actions in the inventory panel. GetInventoryActions rebuilds the action list
 * on every call, choosing buttons by experiment id and by whether the container already holds
 * matter. In experiment 9 it offers filling with water, then pouring from the item found under
 * inventory id 37. In experiment 10 it offers hot water, then moving ice cubes one at a time out
 * of that item, a MeasuringGlass, into this vessel while a lid animation plays. The actions menu
 * is shown only while the simulation is enabled.
 */
using System.Collections.Generic;
using Default;
using Localization;
using Sandbox.Scripts.Actors;
using SharpMoleculae.Matters;
using UnityEngine;

// ReSharper disable once CheckNamespace

namespace Items.Molecular
{
    public class Calorimeter : ContainerItem, IHasPlaceableArea
    { 
        private int _iceAmount;
        private bool isColdWaterAdded;
        private const double Volume = 0.5;
        
        public override void Initialize()
        {
            // The vessel starts empty; the fill actions below provide the matter.
            Container = SharpMoleculae.Container.Container.Empty(Volume);
        }
        
        /// <summary>
        /// Objects placed into the calorimeter land at its third connector.
        /// </summary>
        public Vector3 PlaceableAreaPosition => itemData.Connectors[2].position;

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

        public override List<IItemAction> GetInventoryActions()
        {
            // A new list rather than the base actions, so only the buttons added below appear.
            InventoryAct = new List<IItemAction>();

            var fillWater = LocalizationSettings.GetLocalizedString(5009);
            var pourFromMeasuringCylinder = LocalizationSettings.GetLocalizedString(5010);
            var fillHotWater = LocalizationSettings.GetLocalizedString(5011);
            var fillColdWater = LocalizationSettings.GetLocalizedString(5012);
            var addIceCube = LocalizationSettings.GetLocalizedString(5013);
            
            // Only experiments 9, 25 and 10 add buttons; any other id returns an empty list.
            switch (itemData.ExperimentId)
            {
                case 9:
                {
                    if (Container.Matter == null)
                    {
                        // The amount given to FillWith matches the Matter's second argument in
                        // every fill action here.
                        var water = new Matter(50, 0.1, 1000, Matter.Phases.Liquid);
                        InventoryAct.Add(new ButtonItemFactory(fillWater, () =>
                        {
                            FillWith(water, 0.1);
                        }));
                    }
                    else
                    {
                        // With no inventory entry 37, or one that is not an IContainer, the pour
                        // button is left out.
                        var measuringGlass = itemData.CreatedInventory.GetInventory(37) as IContainer;
                        if (measuringGlass != null)
                        {
                            InventoryAct.Add(new ButtonItemFactory(pourFromMeasuringCylinder, () =>
                            {
                                measuringGlass.PourTo(this);
                            }));
                        }
                    }

                    break;
                }
                case 25:
                {
                    if (Container.Matter == null)
                    {
                        var water = new Matter(24, 0.25);
                        InventoryAct.Add(new ButtonItemFactory(fillColdWater, () =>
                        {
                            FillWith(water, 0.25);
                        }));
                    }

                    break;
                }
                case 10:
                {
                    if (Container.Matter == null)
                    {
                        var water = new Matter(84, 0.25);
                        InventoryAct.Add(new ButtonItemFactory(fillHotWater, () =>
                        {
                            FillWith(water, 0.25);
                        }));
                    }
                    else
                    {
                        // In experiment 10 each press of the add-ice-cube button transfers one cube.
                        InventoryAct.Add(new ButtonItemFactory(addIceCube, TransferIce));
                    }
                    
                    break;
                }
            }

            return InventoryAct;
        }

        private void TransferIce()
        {
            // Ice is taken only from a MeasuringGlass that has matter and at least one child
            // object.
            var inventoryItem = itemData.CreatedInventory.GetInventory(37);
            if (inventoryItem is not MeasuringGlass measuringGlass)
                return;
            if (measuringGlass.Container?.Matter == null)
                return;
            if (measuringGlass.itemData.ChildsContainer.childCount == 0)
                return; 
            var childCount = measuringGlass.itemData.ChildsContainer.childCount;
            int index = 0;
            // Children are scanned from the last to the first: with 5 children the indices checked
            // are 4, 3, 2, 1, 0, and index counts steps back from the end.
            for (; index < childCount; index++)
            {
                if (measuringGlass.itemData.ChildsContainer.GetChild(childCount - 1 - index)
                        .GetComponent<Ice>() != null)
                    break;
            }

            // index == childCount means no child carried an Ice component, so nothing moves.
            if (index == childCount || measuringGlass.itemData.ChildsContainer.GetChild(childCount - 1 - index) == null)
                return;
            var iceCube = measuringGlass.itemData.ChildsContainer.GetChild(childCount - 1 - index).GetComponent<Ice>();
            // Detaching from the glass before the move lets the cube travel on its own.
            iceCube.transform.SetParent(null);
            // Each cube transferred carries a fresh solid Matter, whatever it held before.
            iceCube.entity.Get<ComponentIce>().matter = new Matter(0, 0.03625, 1000, Matter.Phases.Solid);
            // The callback given first plays the lid-opening animation; the one given second gives
            // the entity its collider and closes the lid.
            iceCube.MoveTo(this, () =>
            {
                itemData.SkinnedMeshRenderers[3].GetComponent<Animation>().Play("openCalorimeter");
            }, () =>
            {
                iceCube.entity.Get<ComponentCollider>().collider = iceCube.collider;
                itemData.SkinnedMeshRenderers[3].GetComponent<Animation>().Play("closeCalorimeter");
            });
        }
    }
}

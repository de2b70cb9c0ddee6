/*
 * Measuring glass of capacity 0.25 that supplies liquids and ice to other vessels, chiefly the
 * calorimeter. EnableSimulation pre-fills water in experiment 4 and decides whether the actions
 * menu shows. GetInventoryActions adds buttons to the base actions by experiment: in experiment 4
 * they pick a liquid type, in 9 and 25 they fill with water, and in 10 they spawn ice cubes. In
 * experiment 10 the cubes are spawned as children of ChildsContainer, where
 * Calorimeter.TransferIce finds them and moves them out one at a time.
 */
using System.Collections;
using System.Collections.Generic;
using Default;
using Localization;
using Pixeye.Actors;
using Sandbox.Scripts.Actors;
using SharpMoleculae.Matters;
using UnityEngine;

// ReSharper disable once CheckNamespace

namespace Items.Molecular
{
    public class MeasuringGlass : ContainerItem, IHasPlaceableArea
    {
        [FoldoutGroup("Components")]
        public ComponentMass componentMass;
        
        private const double Volume = 0.25;

        public GameObject icePrefab;
        
        protected override void Setup()
        {
            base.Setup();
            entity.Set(componentMass);
            // Set after the component is added to the entity, since it is read back through the
            // entity.
            entity.ComponentMass().value = 0.3f;
        }

        public Vector3 PlaceableAreaPosition => itemData.Connectors[2].position;

        public override void Initialize()
        {
            Container = SharpMoleculae.Container.Container.Empty(Volume);
        }

        public override void EnableSimulation()
        { 
            base.EnableSimulation();
            // Experiment 4 fills the glass only when it is empty, so enabling again keeps the
            // current contents; experiment 27 keeps the actions menu hidden, and every other id
            // shows it.
            switch (itemData.ExperimentId)
            {
                case 4:
                    if (Container.Matter == null)
                    {
                        var water = new Matter(24, 0.2);
                        FillWith(water, 0.2);
                    }
                    itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(true);
                    break;
                case 27:
                    break;
                default:
                    itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(true);
                    break;
            }
        }

        public override void DisableSimulation()
        {
            base.DisableSimulation();
            // In experiment 4 the menu stays visible after the simulation stops.
            if (itemData.ExperimentId != 4)
            {
                itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(false);
            }
        }

        /// <summary>
        /// Changed only by the experiment-4 buttons.
        /// </summary>
        public ELiquidType liquidType { get; set; } = ELiquidType.Water;

        public override List<IItemAction> GetInventoryActions()
        {
            InventoryAct = base.GetInventoryActions();
            var fillWater = LocalizationSettings.GetLocalizedString(5017);
            var fillHotWater = LocalizationSettings.GetLocalizedString(5036);
            var addIce = LocalizationSettings.GetLocalizedString(5048);
            var waterLiquid = LocalizationSettings.GetLocalizedString(5055);
            var kerosene = LocalizationSettings.GetLocalizedString(5062);
            var vegetableOil = LocalizationSettings.GetLocalizedString(5065);
            var alcohol = LocalizationSettings.GetLocalizedString(5067);
            
            switch (itemData.ExperimentId)
            {
                case 4:
                    InventoryAct.Add(new ButtonItemFactory(waterLiquid, () =>
                    {
                        liquidType = ELiquidType.Water;
                    }));
                    InventoryAct.Add(new ButtonItemFactory(kerosene, () =>
                    {
                        liquidType = ELiquidType.Kerosene;
                    }));
                    InventoryAct.Add(new ButtonItemFactory(vegetableOil, () =>
                    {
                        liquidType = ELiquidType.VegetableOil;
                    }));
                    InventoryAct.Add(new ButtonItemFactory(alcohol, () =>
                    {
                        liquidType = ELiquidType.Alcohol;
                    }));
                    break;
                case 9:
                {
                    if (Container.Matter == null)
                    {
                        var water = new Matter(12, 0.1);
                        InventoryAct.Add(new ButtonItemFactory(fillWater, () =>
                        {
                            FillWith(water, 0.1);
                        }));
                    }

                    break;
                }
                case 25:
                {
                    if (Container.Matter == null)
                    {
                        var water = new Matter(60, 0.2);
                        InventoryAct.Add(new ButtonItemFactory(fillHotWater, () =>
                        {
                            FillWith(water, 0.2);
                        }));
                    }

                    break;
                }
                case 10:
                {
                    if (Container.Matter == null)
                    {
                        // Offered only while empty; InstantiateIce puts matter into the container,
                        // so the next rebuild of the list drops this button.
                        InventoryAct.Add(new ButtonItemFactory(addIce, InstantiateIce));
                    }

                    break;
                }
            }

            return InventoryAct;
        }

        public override void SetParentAndSetPosRelativeToIt(ItemBase itemBase, RaycastHit hit)
        {
            // false keeps the local transform, so the position set next is relative to the new
            // parent's ChildsContainer.
            itemData.Transform.SetParent(itemBase.itemData.ChildsContainer, false);
            SetPosition(1, itemBase.itemData.Connectors[1].localPosition);
        }


        private void InstantiateIce()
        {
            var water = new Matter(0, 0.01);
            Container.FillWith(water);
            StartCoroutine(CoroutineInstantiateIce());
        }

        /// <summary>
        /// Spawns 30 cubes, one every 0.1 s, about 3 s in all, at random local points within ±0.012
        /// in x and z and 0.13 to 0.17 in height.
        /// </summary>
        private IEnumerator CoroutineInstantiateIce()
        {
            for (var i = 0; i < 30; i++)
            {
                var x = Random.Range(-0.012f, 0.012f);
                var y = Random.Range(0.13f, 0.17f);
                var z = Random.Range(-0.012f, 0.012f);
                Layer.Actor.Create(icePrefab, itemData.ChildsContainer, new Vector3(x, y, z), false);
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}

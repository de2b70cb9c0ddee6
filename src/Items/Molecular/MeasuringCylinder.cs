/*
 * Measuring cylinder of capacity 0.3 that fills with liquid and raises its liquid level by the
 * mass of a test tube placed inside. Setup adds a mass component of 0.2, and Initialize pre-fills
 * 0.2 of water in experiment 5. GetInventoryActions adds to the base actions only while
 * simulating: in experiment 23 water or oil fills and a pour-out button; in experiment 5 a slider
 * setting the first child test tube's mass. Update turns that mass into extra liquid level every
 * frame and refreshes the volume mesh and text.
 */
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
    public class MeasuringCylinder : ContainerItem, IHasPlaceableArea
    {
        [FoldoutGroup("Components")]
        public ComponentMass componentMass;
        
        private const double Volume = 0.3;
        
        protected override void Setup()
        {
            base.Setup();
            entity.Set(componentMass);
            // The value is set after the component is added to the entity, since it is read back
            // through the entity.
            entity.ComponentMass().value = 0.2f;
        }

        public override void Initialize()
        {
            Container = SharpMoleculae.Container.Container.Empty(Volume);
            if (itemData.ExperimentId == 5)
            {
                var water = new Matter(24, 0.2, 1000, Matter.Phases.Liquid);
                FillWith(water, 0.2);
            }
        }

        public Vector3 PlaceableAreaPosition => itemData.Connectors[1].position;

        public override List<IItemAction> GetInventoryActions()
        {
            InventoryAct = base.GetInventoryActions();
            var addWater = LocalizationSettings.GetLocalizedString(5021);
            var addOil = LocalizationSettings.GetLocalizedString(5039);
            var pourLiquid = LocalizationSettings.GetLocalizedString(5050);
            var testTubeMass = LocalizationSettings.GetLocalizedString(5057);
            var massUnit = LocalizationSettings.GetLocalizedString(5064);

            // Outside simulation only the base actions are offered.
            if (IsEnableSimulation == false)
                return InventoryAct;
                switch (itemData.ExperimentId)
                {
                    case 23:
                    {
                        if (Container.Matter == null)
                        {
                            var water = new Matter(24, 0.059);
                            InventoryAct.Add(new ButtonItemFactory(addWater, () =>
                            {
                                FillWith(water, 0.059);
                            }));
                            var oil = new Matter(24, 0.0188, 925);
                            InventoryAct.Add(new ButtonItemFactory(addOil, () =>
                            {
                                FillWith(oil, 0.0188);
                            }));
                        }
                        else
                        {
                            InventoryAct.Add(new ButtonItemFactory(pourLiquid, () =>
                            {
                                // Emptying swaps in a new empty container of 0.2, then both
                                // coroutines redraw the level and its text.
                                Container = SharpMoleculae.Container.Container.Empty(0.2);
                                StartCoroutine(CorUpdateVolumeMesh());
                                StartCoroutine(CorUpdateVolumeText());
                            }));
                        }

                        break;
                    }
                    case 5:
                    {
                        if (ItemChilds.Count > 0)
                        {
                            if (ItemChilds[0] is TestTube testTube)
                            {
                                // The slider starts at the tube's mass times 1000;
                                // SetTestTubePosition multiplies by 0.001 to convert back.
                                InventoryAct.Add(new SliderItemFactory(new[]{testTubeMass, massUnit}, SetTestTubePosition
                                    , new SliderSettings(testTube.mass * 1000f, 8, 25)));
                            }
                        }
                        break;
                    }
                }
           

            return InventoryAct;
        }

        private void Update()
        {
            if (ItemChilds.Count > 0)
            {
                if (ItemChilds[0] is TestTube testTube)
                {
                    // Every frame with a test tube inside, its mass clamped to 0 to 0.023 becomes
                    // the extra level and both refresh coroutines are started again.
                    additionalLiquidLevel = Mathf.Clamp(testTube.mass, 0, 0.023f);
                    StartCoroutine(CorUpdateVolumeMesh());
                    StartCoroutine(CorUpdateVolumeText());
                }
            }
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

        /// <summary>
        /// Worked case: slider 16 gives mass 0.016, koef = InverseLerp(8, 24, 16) = 0.5, offset =
        /// Lerp(0.15, 0.1, 0.5) = 0.125 and blend weight 25. At 24 or above, koef is 1, the offset
        /// drops to 0.03 and the weight is 50; at 8 or below, the offset is 0.15.
        /// </summary>
        private void SetTestTubePosition(float mass)
        {
            if (ItemChilds.Count > 0)
            {
                if (ItemChilds[0] is TestTube testTube)
                {
                    testTube.mass = mass * 0.001f;
                    float koef = Mathf.InverseLerp(8, 24, mass);
                    float offset = 0;
                    if (koef < 1)
                    {
                        offset = Mathf.Lerp(0.15f, 0.1f, koef);
                    }

                    if (koef >= 1)
                    {
                        offset = 0.03f;
                    }

                    testTube.itemData.SkinnedMeshRenderers[1].SetBlendShapeWeight(0, koef * 50);
                    testTube._positionY = offset;
                }
            }
        }
    }
}

/*
 * Solid metal cylinder with fixed mass, temperature, specific heat and volume components set on
 * its entity in Setup. While simulating, its action list adds a button that moves it into the
 * MeasuringCylinder found under inventory id 19. The actions menu follows the simulation state.
 */
using System.Collections.Generic;
using Default;
using Localization;
using Pixeye.Actors;
using Sandbox.Scripts.Actors;
using SharpMoleculae.Matters;

// ReSharper disable once CheckNamespace
namespace Items.Molecular
{
    public class SolidCylindricalBody : ItemBase
    {
        [FoldoutGroup("Components")]
        public ComponentMass componentMass;
        
        [FoldoutGroup("Components")]
        public ComponentTemperature componentTemperature;
        
        [FoldoutGroup("Components")]
        public ComponentVolume componentVolume;
        
        protected override void Setup()
        {
            entity.Set(componentMass);
            entity.Set(componentTemperature);
            entity.Set(componentVolume);
            
            // Values are written after all three components are set on the entity, since they are
            // read back through it: mass 0.315, temperature 24 with specific heat 500, volume
            // 0.04.
            entity.ComponentMass().value = 0.315f;

            var temperature = entity.ComponentTemperature();
            temperature.temperature = 24;
            temperature.specificHeat = 500;
            
            entity.ComponentVolume().value = 0.04f;
        }
        
        public override List<IItemAction> GetInventoryActions()
        {
            InventoryAct = base.GetInventoryActions();

            var placeBodyCyl = LocalizationSettings.GetLocalizedString(5025);
            
            if (!IsEnableSimulation)
                return InventoryAct;
            
            // The button appears only if inventory entry 19 is a MeasuringCylinder.
            if (itemData.CreatedInventory.GetInventory(19) is MeasuringCylinder measuringCylinder)
            {
                InventoryAct.Add(new ButtonItemFactory(placeBodyCyl, () =>
                {
                    MoveTo(measuringCylinder);
                }));
            }

            return InventoryAct;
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

/*
 * Toggles a prism between pickup and refraction modes. Enabling tags it "Refracted", the tag the
 * laser trace bends on, turns its first collider off and its second on, and shows the sim-mode
 * camera view. Disabling sets the tag "Pickable" and reverses the rest.
 */
using UnityEngine;

namespace Default
{
    public class OpticPrism : ItemBase
    {
        public PrismHelper helper;
        
        public override void EnableSimulation()
        {
            tag = "Refracted";
            itemData.Colliders[0].enabled = false;
            itemData.Colliders[1].enabled = true;
            itemData.InventoryActionsSimModePanel.CamView.SetActive(true);
            
        }

        public override void DisableSimulation()
        {
            tag = "Pickable";
            itemData.Colliders[0].enabled = true;
            itemData.Colliders[1].enabled = false;
            itemData.InventoryActionsSimModePanel.CamView.SetActive(false);
        }
    }
}

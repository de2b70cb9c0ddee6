/*
 * Gathers the lab scene's panels assigned in the inspector and exposes each one through a
 * read-only property. Other code reaches the header, task, inventory, action pop-up, app control,
 * result table and footer panels through this one view.
 */
using UnityEngine;

namespace Default
{
    public class LabView : View
    {
        [SerializeField] private HeaderPanel headerPanel;
        [SerializeField] private TaskPanel taskPanel;
        [SerializeField] private InventoryPanel inventoryPanel;
        [SerializeField] private InventoryActPanel inventoryActPanel;
        [SerializeField] private ControlAppPanel controlAppPanel;
        [SerializeField] private TableResultPanel tableResultPanel;
        [SerializeField] private FooterPanel footerPanel;

        public HeaderPanel HeaderPanel => headerPanel;
        public TaskPanel TaskPanel => taskPanel;
        public InventoryPanel InventoryPanel => inventoryPanel;
        public InventoryActPanel InventoryActPanel => inventoryActPanel;
        public ControlAppPanel ControlAppPanel => controlAppPanel;
        public TableResultPanel TableResultPanel => tableResultPanel;
        public FooterPanel FooterPanel => footerPanel;
    }
}

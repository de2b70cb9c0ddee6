/*
 * Loads the inventory items for an experiment's physics category and keeps the experiment
 * alongside them.
 */
using Default.Data;

namespace Default.Core
{
    public class InventoryCore
    {
        public InventoryData InventoryData { get; private set; }
        public Experiment Experiment { get; private set; }

        public void Constructor(Experiment experiment)
        {
            InventoryData = new InventoryData();
            InventoryData.Constructor(experiment.PhysicsCategoryId);
            Experiment = experiment;
        }
    }


}
